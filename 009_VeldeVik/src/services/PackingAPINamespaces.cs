// Namespace that IPackingAPIService.cs imports (using DataAccess.facade;) and from which it uses
// nothing. It is declared here, in the assembly of that contract, so the import resolves; no type
// is needed.
namespace DataAccess.facade
{
}
