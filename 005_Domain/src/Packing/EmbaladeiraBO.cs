using DataTransfer.DTO;

namespace Domain.Packing
{
    /// <summary>
    /// A packer of a packing house. A packer with no employee id is outsourced, and outsourced
    /// packers have no production targets.
    /// </summary>
    public class EmbaladeiraBO : BasicBO
    {
        public string Nome { get; set; }
        public int IdPackingHouse { get; set; }
        public int? IdFuncionario { get; set; }

        /// <summary>
        /// Copies the client's values, the TimeStamp included, so the update is checked against
        /// the version the client read. The Id stays as it is.
        /// </summary>
        public void Atualiza(EmbaladeiraDTO embaladeiraDTO)
        {
            Nome = embaladeiraDTO.Nome;
            IdPackingHouse = embaladeiraDTO.IdPackingHouse;
            IdFuncionario = embaladeiraDTO.IdFuncionario;
            TimeStamp = embaladeiraDTO.TimeStamp;
        }
    }
}
