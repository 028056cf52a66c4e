// Namespaces that NotaFiscalDeCompraBO.AtualizacaoPelaIntegracao.cs imports (using Infra.EntityFramework;
// using Infra.Helpers; using Infra.ExtensionMethods; using Infra.BindingComponents;
// using Domain.RepositorioPorInterfaces;) and from which it uses nothing. They are declared here
// so the imports resolve; no type is needed.
namespace Infra.EntityFramework
{
}

namespace Infra.Helpers
{
}

namespace Infra.ExtensionMethods
{
}

namespace Infra.BindingComponents
{
}

namespace Domain.RepositorioPorInterfaces
{
}
