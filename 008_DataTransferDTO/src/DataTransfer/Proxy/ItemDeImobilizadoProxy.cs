namespace DataTransfer.Proxy.API
{
    /// <summary>
    /// An active item of the fixed assets by id, description and fleet code only, for the lists of
    /// the API's screens.
    /// </summary>
    public class ItemDeImobilizadoProxy
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
        public string CodigoDeFrota { get; set; }
    }
}
