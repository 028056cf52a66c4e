// A namespace that IIntegracaoFrotasService.cs imports and from which it uses nothing. It is
// declared here, in the assembly of the contract, so the import resolves; no type is needed.
namespace DataTransfer.IntegracaoFrotas
{
}
