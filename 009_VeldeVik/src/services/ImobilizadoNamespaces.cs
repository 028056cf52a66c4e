// Namespaces that IImobilizadoService.cs, IImobilizadoAPIService.cs and IIntegracaoService.cs import
// and from which they use nothing. They are declared here, in the assembly of those contracts, so
// the imports resolve; no type is needed.
namespace VeldeVik.services.protocol
{
}

namespace DataTransfer.Erros
{
}

namespace DataTransfer.Integracao
{
}

namespace DataTransfer.Integracao.Imobilizados
{
}

namespace DataTransfer.DTO.IntegracaoImobilizado
{
}

namespace BusinessObjects.Integracao.ImobilizadoAPI
{
}

namespace BusinessObjects.Integracao.OrcadoRealizado
{
}
