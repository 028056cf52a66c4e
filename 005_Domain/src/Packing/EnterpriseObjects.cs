// Namespace that OrdemDeProducaoPackingBO imports (using Infra.EnterpriseObjects;) and from
// which it uses nothing. It is declared here so that import resolves; no type is needed.
namespace Infra.EnterpriseObjects
{
}
