using DataTransfer.DTO;
using DataTransfer.Requisicoes;
using Domain;
using System.Data.Linq.SqlClient;
using DataTransfer.Dropdowns;
using DataTransfer.InputModels;
using Infra;
using Constants;

namespace DataAccess.Reader {
    /// <summary>
    /// Reader for purchase records; query behaviour comes from BasicReader, not this class.
    /// </summary>
    public class ComprasDORNEVOReader : BasicReader {
        /// <summary>
        /// Empty constructor, so creating one needs no arguments or setup.
        /// </summary>
        public ComprasDORNEVOReader() { }
    }
}
