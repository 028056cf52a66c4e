/*
 * Holds a taxa id, a reference date and a decimal Valor; each setter calls the inherited
 * OnPropertyChanged only when the value differs, and Atualiza loads a DTO through those setters.
 */
using System;
using Domain.Exceptions;
using Helper;
using Newtonsoft.Json;
using DataTransfer.DTO;
using DataTransfer;
using config = Constants.Constants.Configurations;
using _Helpers.Logging;

namespace Domain.Financeiro
{
public class ValorDeTaxaReferencialBO : BasicBO {

	private int _idTaxa;
	public int IdTaxa
	{
		get {
			return _idTaxa;
		}
		set {
			if (_idTaxa != value) {
				
				_idTaxa = value;
				OnPropertyChanged(NomesDePropriedades.IdTaxa);
			
			}
		}
	}
	

	private DateTime _dataDeReferencia;
	public DateTime DataDeReferencia
	{
		get {
			return _dataDeReferencia;
		}
		set {
			// DateTime.Equals compares ticks only, so a value differing just in Kind is ignored
			// and raises nothing.
			if (!DateTime.Equals(_dataDeReferencia, value)) {
				
				_dataDeReferencia = value;
				OnPropertyChanged(NomesDePropriedades.DataDeReferencia);
			
			}
		}
	}
	

	private decimal _valor;
	public decimal Valor
	{
		get {
			return _valor;
		}
		set {
			if (!decimal.Equals(_valor, value)) {
				
				_valor = value;
				OnPropertyChanged(NomesDePropriedades.Valor);
			
			}
		}
	}

	#region Update Methods
	/// <summary>
	/// Only fields that differ raise notifications, in date, id, Valor order; a null valorDTO
	/// throws NullReferenceException.
	/// </summary>
	public void Atualiza(ValoresDeTaxaReferencialDTO.ValorDTO valorDTO)
	{
		DataDeReferencia = valorDTO.DataDeReferencia;
		IdTaxa = valorDTO.IdTaxa;
		Valor = valorDTO.Valor;
	}
	#endregion
}
}
