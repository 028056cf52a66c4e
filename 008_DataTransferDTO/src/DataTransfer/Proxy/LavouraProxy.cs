namespace DataTransfer.Proxy
{
    /// <summary>
    /// A planted field (lavoura) as the plot pickers list it: its keys and the names that tell it
    /// apart (farm, plot code, crop and variety).
    /// </summary>
    public class LavouraProxy
    {
        public int Id { get; set; }
        public int IdAnoAgricola { get; set; }
        public string Safra { get; set; }
        public int IdFazenda { get; set; }
        public string NomeDaFazenda { get; set; }
        public int IdTalhao { get; set; }
        public string CodigoDoTalhao { get; set; }
        public int IdCultura { get; set; }
        public string NomeDaCultura { get; set; }
        public int? IdVariedade { get; set; }
        public string NomeDaVariedade { get; set; }
        public decimal Area { get; set; }
        public decimal PercentagemColhida { get; set; }

        public string Descricao
        {
            get
            {
                return string.Format("{0} - {1} {2}{3} ({4:#,##0.00} ha)", NomeDaFazenda, CodigoDoTalhao, NomeDaCultura,
                    string.IsNullOrEmpty(NomeDaVariedade) ? "" : " " + NomeDaVariedade, Area);
            }
        }
    }
}
