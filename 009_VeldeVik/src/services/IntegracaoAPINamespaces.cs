// Namespaces that the contracts import (IIntegracaoAPIService.cs, IIntegracaoService.cs,
// IIntegracaoFrotasService.cs, IImobilizadoService.cs ...: using VeldeVik.services.protocol;
// DataTransfer.Erros; DataTransfer.Integracao;) and from which they use nothing. They are declared
// here, in the assembly of those contracts, so the imports resolve; no type is needed.
namespace VeldeVik.services.protocol
{
}

namespace DataTransfer.Erros
{
}

namespace DataTransfer.Integracao
{
}
