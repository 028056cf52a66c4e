// Namespaces that some readers import and from which they use nothing:
// using DataAccess.NovaCamada.Generica; (FazendaReader, AplicacoesDeInsumosMDTOReader),
// using Constants.Constants.Comercial; and using DataTransfer.ValueObject; (CustoAAtivarReader,
// ContratoDeServicosReader). They are declared here, in the assembly of the readers, so those
// imports resolve; no type is needed.
namespace DataAccess.NovaCamada.Generica
{
}

namespace Constants.Constants.Comercial
{
}

namespace DataTransfer.ValueObject
{
}
