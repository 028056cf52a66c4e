/*
 * Assembles one OrdensDeServicosMDTO for mobile transfer by running a fixed sequence of fill steps
 * on the same instance. Each step queries LINQ to SQL tables through Db and either sets or appends
 * to a part of that DTO. The DTO is the only shared state, so the order of the steps matters.
 * ListaApontamentos reads ordens.Ordens and therefore runs after every other step.
 */
using Constants.VO;
using DataAccess.Entity;
using RemoteMobileDataTransfer.DTO;
using static RemoteMobileDataTransfer.DTO.OrdensDeServicosMDTO;
using System.Data;
using System.Data.Linq;
using System.Linq;
using Newtonsoft.Json;

namespace DataAccess.Reader
{
    public partial class OrdensDeServicosMDTOReader : Repository.RepositoryBase
    {
        /// <summary>
        /// Used only to look up the session user, whose id limits which storage locations are
        /// listed.
        /// </summary>
        private readonly Domain.interfaces.IRepositorio repositorio = new Context.Repositorio();

        /// <summary>
        /// Creates an empty DTO and passes it through every fill step in turn, so each step sees
        /// what the earlier ones wrote.
        /// </summary>
        public OrdensDeServicosMDTO ListaOrdens()
        {
            OrdensDeServicosMDTO ordens = new OrdensDeServicosMDTO();

            this.ListaOrdensDeServico(ordens);
            this.ListaOperadoresDesignadosParaOrdens(ordens);
            this.ListaEquipamentosDesignadosParaOrdens(ordens);
            this.ListaLavourasAlvo(ordens);
            this.ListaInsumos(ordens);
            this.ListaMovimentosDeInsumos(ordens);
            this.ListaLocaisDeArmazenagem(ordens);
            this.ListaCombustiveis(ordens);
            // Runs last because it attaches appointments to the orders already present in
            // ordens.Ordens.
            this.ListaApontamentos(ordens);

            return ordens;
        }

        private void ListaLocaisDeArmazenagem(OrdensDeServicosMDTO ordens)
        {
            // Any storage location that has no permission row for this user is left out of the
            // result.
            var idUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id;

            var todosOsLocaisDeArmazenagem = Db.GetTable<LocalDeArmazenagemEntity>();
            var permissoes = Db.GetTable<PermissaoDeLocalDeArmazenagemEntity>();
            // The join uses a composite anonymous key, so a location matches only a permission row
            // with its own id and this user's id. The where clause keeps a location if it stores
            // inputs, fuel, or both; a location that stores neither is dropped.
            var locaisDeArmazenagemDisponiveis = from localDeArmazenagem in todosOsLocaisDeArmazenagem
                                                 join permissao in permissoes on new { IdLocalDeArmazenagem = localDeArmazenagem.Id, IdUsuario = idUsuario } equals new { permissao.IdLocalDeArmazenagem, permissao.IdUsuario }
                                                 where localDeArmazenagem.ArmazenaInsumos || localDeArmazenagem.ArmazenaCombustivel
                                                 select new LocalDeArmazenagem
                                                 {
                                                     Id = localDeArmazenagem.Id,
                                                     IsArmazenaCombustiveis = localDeArmazenagem.ArmazenaCombustivel,
                                                     IsArmazenaInsumos = localDeArmazenagem.ArmazenaInsumos,
                                                     Nome = localDeArmazenagem.Nome
                                                 };
            // ToList runs the query and replaces the list rather than adding to it.
            ordens.LocaisDeArmazenagem = locaisDeArmazenagemDisponiveis.ToList();
        }

        private void ListaCombustiveis(OrdensDeServicosMDTO ordens)
        {
            // Only stock items whose type id equals the fuel stock type are selected.
            var itenEstoqle = Db.GetTable<ItemDeEstoqueEntity>().Where(item => item.IdTipo == TipoDeEstoqueVO.Combustivel.Id);
            var combustiveis = from item in itenEstoqle
                               select new ItemDeEstoque
                               {
                                   Id = item.Id,
                                   IdUnidadeDeMedida = item.IdUnidade,
                                   Nome = item.Nome,
                                   IsCombustivel = true
                               };
            // AddRange appends, so stock items that earlier steps placed in ItensDeEstoque are
            // kept.
            ordens.ItensDeEstoque.AddRange(combustiveis.ToList());
        }

        private void ListaApontamentos(OrdensDeServicosMDTO ordens)
        {
            // An inner join, so open orders with no appointments yield no rows. Orders are matched
            // against the literal status "Em Aberto".
            var dadosDaOrdem = from ordem in Db.GetTable<OrdemDeServicoEntity>()
                               join apontamento in Db.GetTable<ApontamentoDeOrdemDeServicoEntity>()
                               on ordem.Id equals apontamento.IdOrdemDeServico
                               where ordem.Situacao == "Em Aberto"
                               select new Apontamento
                               {
                                   AreaRealizada = apontamento.AreaRealizada,
                                   DataEHoraInicio = apontamento.DataEHoraInicio,
                                   DataEHoraTermino = apontamento.DataEHoraTermino,
                                   HorasTrabalhadas = apontamento.HorasTrabalhadas,
                                   HorimetroFinal = apontamento.HorimetroFinal,
                                   HorimetroInicial = apontamento.HorimetroInicial,
                                   Id = apontamento.Id,
                                   IdCombustivel = apontamento.IdCombustivel,
                                   IdImplemento1 = apontamento.IdImplemento1,
                                   IdImplemento2 = apontamento.IdImplemento2,
                                   IdLavoura = apontamento.IdLavoura,
                                   IdLocalDeAbastecimento = apontamento.IdLocalDeAbastecimento,
                                   IdMaquina = apontamento.IdMaquina,
                                   IdOperador = apontamento.IdOperador,
                                   IdOrdem = apontamento.IdOrdemDeServico,
                                   Observacoes = apontamento.Observacoes,
                                   PercentagemRealizada = apontamento.PercentagemRealizada,
                                   QuantidadeDeCombustivel = apontamento.QuantidadeDeCombustivel
                               };

            // ToLookup runs the query once and groups the appointments by order id.
            var apontamentosPorOrdem = dadosDaOrdem.ToLookup(l => l.IdOrdem);

            foreach (OrdemDeServico ordem in ordens.Ordens)
            {
                // A lookup returns an empty sequence for a missing key, so an order with no
                // appointments gets an empty list instead of null. Appointments whose order is not
                // in ordens.Ordens are ignored.
                ordem.Apontamentos = apontamentosPorOrdem[ordem.Id].ToList<Apontamento>();
            }
        }
    }


}
