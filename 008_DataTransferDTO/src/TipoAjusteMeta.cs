
/*
 * Declares three enum options, which C# numbers 0, 1 and 2 in declaration order.
 */
namespace DataTransfer.DTO
{
    public enum TipoAjusteMeta { Reduzir, Dividir, Excluir }
}
