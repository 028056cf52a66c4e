using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataAccess.Repository;
using DataTransfer.DTO;
using Domain.entity;
using Infra.Type;
using Xunit;

namespace Tests.GraosAPI
{
    /// <summary>
    /// A fresh database with two storage locations, one grain item, five fortnights of calculated
    /// storage costs and two stock movements. GraosAPIService is not in the build yet: these tests
    /// call the pieces its storage cost jobs (G6) read through.
    /// </summary>
    public class BancoDeGraosFixture
    {
        public const string Banco = "TESTE_GRAOS_API";
        public readonly int Silo, Armazem, Soja;

        public BancoDeGraosFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                var db = WorkingUnit.GetDb();
                Action<BasicEntity[]> grava = linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                };
                var silo = new LocalDeArmazenagemEntity { Nome = "SILO 1", Ativo = true, IdEmpresa = 1 };
                var armazem = new LocalDeArmazenagemEntity { Nome = "ARMAZÉM GERAL", Ativo = true, IdEmpresa = 1 };
                var soja = new ItemDeEstoqueEntity { Nome = "SOJA EM GRÃOS", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = 1 };
                grava(new BasicEntity[] { silo, armazem, soja });
                Silo = silo.Id; Armazem = armazem.Id; Soja = soja.Id;
                Func<int, int, int, int, int, CustoDeArmazenagemEntity> custo = (local, ano, mes, quinzena, estoque) => new CustoDeArmazenagemEntity
                {
                    IdLocalDeArmazenagem = local, IdItemDeEstoque = soja.Id, Ano = ano, Mes = mes, NumeroDaQuinzena = quinzena,
                    Estoque = estoque, BaseDeCalculo = estoque, QuebraTecnica = estoque / 100, CustoArmazenagem = estoque / 1000m
                };
                Func<string, decimal, decimal, MovimentoDeEstoque> movimento = (natureza, quantidade, valor) => new MovimentoDeEstoque
                {
                    IdItem = soja.Id, IdLocal = silo.Id, IdUsuario = 1, DataReferencia = new DateTime(2025, 3, 5), DataEHora = DateTime.Now,
                    Natureza = natureza, Quantidade = quantidade, Valor = valor, Origem = "Ajuste", IdUnidadeDeMedida = 1, Multiplo = 1,
                    NumeroDeVolumes = quantidade, IdUnidadeDeVolume = 1
                };
                grava(new BasicEntity[] {
                    custo(silo.Id, 2025, 2, 2, 10000), custo(silo.Id, 2025, 3, 1, 20000), custo(silo.Id, 2025, 3, 2, 30000),
                    custo(silo.Id, 2025, 4, 1, 40000), custo(armazem.Id, 2025, 3, 1, 5000),
                    movimento("ENTRADA", 30000m, 45000m), movimento("SAIDA", 10000m, 15000m) });
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
    }

    public class CustosDeArmazenagemTests : IClassFixture<BancoDeGraosFixture>
    {
        private readonly BancoDeGraosFixture banco;

        public CustosDeArmazenagemTests(BancoDeGraosFixture banco)
        {
            this.banco = banco;
        }

        private T NoBanco<T>(Func<T> consulta)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeGraosFixture.Banco);
                return consulta();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void G6_lista_os_custos_das_quinzenas_do_filtro_com_os_nomes()
        {
            var custos = NoBanco(() => new CustoDeArmazenagemReader().ListaCustos(new FiltroDeCustosDeArmazenagemDTO
            {
                IdItemDeEstoque = banco.Soja,
                IdsLocaisDeArmazenagem = new List<int> { banco.Silo },
                QuinzenaInicial = new Quinzena(2025, 3, 1),
                QuinzenaFinal = new Quinzena(2025, 3, 2)
            }));
            Assert.Equal(new[] { 20000, 30000 }, custos.Select(c => c.Estoque).ToArray());
            Assert.All(custos, c => Assert.Equal("SILO 1", c.NomeDoLocalDeArmazenagem));
            Assert.All(custos, c => Assert.Equal("SOJA EM GRÃOS", c.NomeDoItemDeEstoque));
            Assert.Equal(200, custos[0].QuebraTecnica);
        }

        [Fact]
        public void G6_filtro_sem_locais_nem_quinzenas_lista_todos_os_locais_por_nome()
        {
            var custos = NoBanco(() => new CustoDeArmazenagemReader().ListaCustos(new FiltroDeCustosDeArmazenagemDTO()));
            Assert.Equal(5, custos.Count);
            Assert.Equal("ARMAZÉM GERAL", custos[0].NomeDoLocalDeArmazenagem);
            Assert.Equal(new[] { 10000, 20000, 30000, 40000 }, custos.Skip(1).Select(c => c.Estoque).ToArray());
        }

        [Fact]
        public void G6_saldo_atual_para_a_quebra_tecnica_com_custo_medio()
        {
            var saldo = NoBanco(() => new SaldoDeEstoqueRepository().ConsultaSaldoAtualDTO(banco.Silo, banco.Soja));
            Assert.Equal(20000m, saldo.Quantidade);
            Assert.Equal(30000m, saldo.Valor);
            Assert.Equal(1.5m, saldo.CustoMedio);
            Assert.Null(NoBanco(() => new SaldoDeEstoqueRepository().ConsultaSaldoAtualDTO(banco.Armazem, banco.Soja)));
        }
    }
}
