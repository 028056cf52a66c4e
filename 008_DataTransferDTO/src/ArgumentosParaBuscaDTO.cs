namespace DataTransfer.DTO
{
    /// <summary>
    /// A text search: the field to look in and the text typed.
    /// </summary>
    public class ArgumentosParaBuscaDTO
    {
        public string Campo { get; set; }
        public string Conteudo { get; set; }

        public int? ConteudoAsNullableInt => int.TryParse(Conteudo?.Trim(), out int numero) ? numero : (int?)null;

        public string ConteudoEmMaiusculas => Conteudo?.Trim().ToUpper();
    }
}
