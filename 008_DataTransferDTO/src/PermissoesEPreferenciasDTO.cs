using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// What a client synchronises at start: the permissions of the user's profile and the column
    /// preferences it handed over at its last logout.
    /// </summary>
    public class PermissoesEPreferenciasDTO
    {
        public List<PermissaoPorFuncionalidadeDTO> Permissoes { get; set; }
        public List<PreferenciaDeUsuarioDTO> Preferencias { get; set; }
    }
}
