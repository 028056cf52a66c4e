/*
 * Declares an empty reader that inherits everything from BasicReader and adds no members of its
 * own.
 */
using DataAccess.DBView;
using DataTransfer.DTO;
using MySql.Data.MySqlClient;
using Domain.entity;

namespace DataAccess.Reader
{
	public class CentrosDeCustosParaRateioReader : BasicReader
	{
	}
}
