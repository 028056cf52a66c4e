/*
 * Contract for system parameters: read one by name or many by id, save one or many, read a value
 * as text, bool, int or decimal, and read two IRPF settings as properties.
 */
using System;
using System.Collections.Generic;
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IParametroDeSistemaRepository
    {
        ParametroDeSistemaBO ConsultaParametro(string nome);

        List<ParametroDeSistemaBO> ListaParametros(List<int> idsParametros);

        void SalvaParametro(ParametroDeSistemaBO parametro);

        void SalvaParametros(List<ParametroDeSistemaBO> parametros);

        string ValorDeParametro(string nome);

        bool ValorDeParametroAsBool(string nome);

        int ValorDeParametroAsInt(string nome);

        decimal ValorDeParametroAsDecimal(string nome);

        bool IsIrpfAtivado { get; }

        DateTime DataDeEncerramentoIrpf { get; }
    }
}
