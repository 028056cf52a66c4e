using System.Collections.Generic;

namespace Constants.Constants
{
    /// <summary>
    /// What a purchase order item is bought for (the item's Destino).
    /// </summary>
    public class DestinosDeCompras
    {
        public const string Estoque = "Estoque";
        public const string ManutencaoPreventivaDeAtivoFixo = "Manutenção preventiva de ativo fixo";
        public const string ManutencaoCorretivaDeAtivoFixo = "Manutenção corretiva de ativo fixo";

        public static List<string> Destinos
        {
            get
            {
                return new List<string>() { Estoque, ManutencaoPreventivaDeAtivoFixo, ManutencaoCorretivaDeAtivoFixo };
            }
        }
    }
}
