using System.Collections.Generic;

namespace Constants.Constants
{
    /// <summary>
    /// How the reception costs of a storage contract's product are charged: in money, by the cost
    /// per tonne of the moisture band, or by retaining the band's percentage of the product. The
    /// text is what the contract stores.
    /// </summary>
    public class FormasDeCobrancaDeCustosDeRecepcao
    {
        public const string Monetaria = "Monetária";
        public const string RetencaoDeProduto = "Retenção de produto";

        public static List<string> Formas
        {
            get { return new List<string>() { Monetaria, RetencaoDeProduto }; }
        }
    }

    /// <summary>
    /// How the storage costs of a storage contract's product are charged: in money, by the fee
    /// per tonne, or by retaining the fee's percentage of the product. The text is what the
    /// contract stores.
    /// </summary>
    public class FormasDeCobrancaDeCustosDeArmazenagem
    {
        public const string Monetaria = "Monetária";
        public const string RetencaoDeProduto = "Retenção de produto";

        public static List<string> Formas
        {
            get { return new List<string>() { Monetaria, RetencaoDeProduto }; }
        }
    }
}
