using System.Data;

namespace DataAccess.Context
{
    public static class DbCommandExtensions
    {
        /// <summary>
        /// Adds a parameter to the command; a null value is sent as DBNull.
        /// </summary>
        public static IDbDataParameter AddParameter(this IDbCommand command, string nome, object valor)
        {
            IDbDataParameter parametro = command.CreateParameter();
            parametro.ParameterName = nome;
            parametro.Value = valor ?? System.DBNull.Value;
            command.Parameters.Add(parametro);
            return parametro;
        }
    }
}
