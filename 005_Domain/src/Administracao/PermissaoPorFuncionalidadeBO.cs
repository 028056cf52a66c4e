namespace Domain.Administracao
{
    /// <summary>
    /// Permission of a profile on one feature, named by the id of its interface element
    /// (1356: reclassify the agricultural year of accounting entries).
    /// </summary>
    public class PermissaoPorFuncionalidadeBO : BasicBO
    {
        public int IdPerfil { get; set; }
        public int IdElementoDeInterface { get; set; }
        public int? IdVersao { get; set; }
    }
}
