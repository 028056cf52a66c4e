namespace DataTransfer.DTO
{
    /// <summary>
    /// The permission of a profile on one interface element (a feature): its presence grants it.
    /// </summary>
    public class PermissaoPorFuncionalidadeDTO
    {
        public int Id { get; set; }
        public int IdPerfil { get; set; }
        public int IdElementoDeInterface { get; set; }
    }
}
