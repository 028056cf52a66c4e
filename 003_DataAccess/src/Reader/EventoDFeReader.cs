/*
 * Finds the NSU numbers missing from a company's stored DFe events, within a window that ends at
 * the last NSU recorded for its CNPJ/CPF and starts 1000 below it. It loads the company and its
 * NSU control through the repository, reads the stored NSUs in that window and returns the gaps as
 * zero-padded 15-digit strings.
 */
using Domain.Compras;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;

namespace DataAccess.Reader
{
    public class EventoDFeReader : BasicReader
    {
        private readonly IRepositorio repositorio = new Repositorio();
        public List<string> ListaNsusAusentes(int idEmpresa)
        {
            EmpresaBO empresa = repositorio.Empresas.ConsultaEmpresa(idEmpresa);
            ControleNsuBO ControleNsuBO = repositorio.ControlesNsu.ConsultaControleNsu(empresa.CnpjCpfSemFormatacao);
            Int64 ultimoNsu = Convert.ToInt64(ControleNsuBO.UltimoNsu);
            Int64 primeiroNsu = ultimoNsu - (Int64)1000;
            // A last NSU under 1000 gives a negative start, e.g. 500 - 1000 = -500, which is
            // raised to 1; a start of exactly 0 stays 0.
            if (primeiroNsu < 0)
            {
                primeiroNsu = 1;
            }
            var nsuDoBanco = (from resumo in Db.GetTable<DataAccess.Entity.EventoDFeEntity>() where resumo.CnpjCpfDestinatario == empresa.CnpjCpfSemFormatacao && Convert.ToInt64(resumo.Nsu) >= primeiroNsu && Convert.ToInt64(resumo.Nsu) <= ultimoNsu select Convert.ToInt64(resumo.Nsu)).ToDictionary(nsu => nsu, nsu => nsu);
            // With no stored NSU in the window, nothing is reported rather than the whole window.
            if (!nsuDoBanco.Any())
            {
                return new List<string>();
            }
            var naoEncontrados = new List<string>();
            for (Int64 i = primeiroNsu; i <= ultimoNsu; i++)
            {
                if (!nsuDoBanco.ContainsKey(i))
                {
                    naoEncontrados.Add(i.ToString("D15"));
                }
            }
            // Padding to 15 digits makes string order match numeric order, so past 20 gaps the 20
            // highest are kept in descending order; 20 or fewer stay ascending.
            naoEncontrados = naoEncontrados.Count <= 20 ? naoEncontrados : naoEncontrados.OrderByDescending(nsu => nsu).Take(20).ToList();
            return naoEncontrados;
        }
    }
}
