/*
 * Lists stock item registration processes whose status the filter selects, newest update first. A
 * process with no item name gets one taken from its creation JSON, and the result is then
 * normalized.
 */
using DataAccess.Context;
using DataAccess.DBView;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Helpers;
using Domain.interfaces;
using Newtonsoft.Json;
using System.Linq;

namespace DataAccess.Reader
{
    public partial class ProcessosDeCadastroDeItensDeEstoqueReader : BasicReader
    {
        /// <summary>
        /// One DTO per reader instance. Each call replaces its Processos list and returns this same
        /// object.
        /// </summary>
        private readonly ProcessosDeCadastroDeItensDeEstoqueDTO processos = new ProcessosDeCadastroDeItensDeEstoqueDTO();

        public ProcessosDeCadastroDeItensDeEstoqueDTO ListaProcessos(FiltroDeProcessosDeCadastroDeItensDeEstoqueDTO filtro)
        {
            // Statuses are matched against exact strings. If every flag is off, the list is empty.
            var lista = from processo in QueryProcessos
                        where 
                           (filtro.IsConsiderarPendentes && processo.Situacao == "Pendente") ||
                           (filtro.IsConsiderarAprovados && processo.Situacao == "Aprovado") ||
                           (filtro.IsConsiderarReprovados && processo.Situacao == "Reprovado") ||
                           (filtro.IsConsiderarCancelados && processo.Situacao == "Cancelado")
                        orderby processo.DataEHoraAtualizacao descending
                        select processo;
            processos.Processos = lista.ToList();

            // preenche o campo vazio de NomeDoItem
            foreach(var processo in processos.Processos)
            {
                // Parses DadosCriacao as an item DTO only when the name is blank. A JSON null
                // leaves the name null.
                if(string.IsNullOrWhiteSpace(processo.NomeDoItem) && processo.UsuarioCriacao!=null)
                {
                    var item = Newtonsoft.Json.JsonConvert.DeserializeObject<ItemDeEstoqueDTO>(processo.DadosCriacao);
                    processo.NomeDoItem = item?.Nome;
                }
            }

            // Runs after the names are filled in, so normalization sees them.
            processos.Normaliza();
            return processos;
        }
    }
}
