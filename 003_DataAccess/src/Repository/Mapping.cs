// Namespace that ProcessoRepository imports (using DataAccess.Mapping;) and from which it uses
// nothing. It is declared here so that import resolves; no type is needed.
namespace DataAccess.Mapping
{
}
