using System;
using System.Collections.Generic;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using VeldeVik.localServices;
using Xunit;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// The rules of OrdemDeCompraIntegracaoValidator (I16), on rows of TESTE_INTEGRACAO_API written
    /// in a transaction that is never committed.
    /// </summary>
    [Collection("IntegracaoAPI")]
    public class OrdemDeCompraValidatorTests
    {
        [Fact]
        public void I16_ordem_com_dados_itens_e_parcelas_coerentes_passa_e_cada_falta_e_relatada()
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeIntegracaoFixture.Banco);
                WorkingUnit.StartTransaction();
                var db = WorkingUnit.GetDb();
                db.IdUsuario = 1;
                Action<BasicEntity[]> grava = linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                };
                var empresa = new EmpresaEntity { Nome = "AGRO", RazaoSocial = "AGRO LTDA", Ativa = true };
                var inativa = new EmpresaEntity { Nome = "VELHA", RazaoSocial = "VELHA LTDA", Ativa = false };
                var fornecedor = new ClienteFornecedorEntity { Nome = "PEÇAS SUL", IsFornecedor = true, Ativo = true };
                var cliente = new ClienteFornecedorEntity { Nome = "SÓ CLIENTE", IsFornecedor = false, Ativo = true };
                var unidade = new UnidadeDeMedidaEntity { Abreviatura = "PC", Nome = "PEÇA", IsAtiva = true, Multiplo = 1 };
                grava(new BasicEntity[] { empresa, inativa, fornecedor, cliente, unidade,
                                          new ParametroDeSistemaEntity { Nome = "NUMERO_MAXIMO_DE_PARCELAS", Valor = "2" } });
                grava(new BasicEntity[] { new PermissaoDeAcessoAEmpresaEntity { IdUsuario = 1, IdEmpresa = empresa.Id } });
                var cache = DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeIntegracaoFixture.Banco);
                cache.ParametrosDeSistema = null;
                cache.Empresas = null;
                var repositorio = new Repositorio();
                string vencimento = DateTime.Today.AddDays(30).ToString("dd/MM/yyyy");

                Func<OrdemDeCompraIntegracaoRequestDTO> ordem = () => new OrdemDeCompraIntegracaoRequestDTO
                {
                    Data = DateTime.Today.ToString("dd/MM/yyyy"), TipoDeOrdem = "Compra", IdEmpresa = empresa.Id, IdFornecedor = fornecedor.Id,
                    CondicaoDePagamento = "30 DIAS", FormaDePagamento = "Boleto", ValorBruto = 25m, ValorDoDesconto = 0.5m, ValorLiquido = 23.5m,
                    Itens = new List<OrdemDeCompraIntegracaoRequestDTO.ItemDTO>
                    {
                        new OrdemDeCompraIntegracaoRequestDTO.ItemDTO { NomeDoProduto = "X", IdItemDeEstoque = null, IdUnidadeDeMedida = unidade.Id, Quantidade = 2, PrecoUnitario = 10m,
                                                                        ValorBruto = 20m, ValorDoDesconto = 1m, ValorRateioDesconto = 0.5m, ValorLiquido = 18.5m, Destino = "Estoque" },
                        new OrdemDeCompraIntegracaoRequestDTO.ItemDTO { IdItemDeEstoque = null, IdUnidadeDeMedida = unidade.Id, Quantidade = 1, PrecoUnitario = 5m,
                                                                        ValorBruto = 5m, ValorDoDesconto = 0m, ValorRateioDesconto = 0m, ValorLiquido = 5m, Destino = "Estoque" }
                    },
                    Parcelas = new List<OrdemDeCompraIntegracaoRequestDTO.ParcelaDTO> { new OrdemDeCompraIntegracaoRequestDTO.ParcelaDTO { NumeroParcela = 1, DataVencimento = vencimento, Valor = 23.5m } }
                };

                // Items without a stock code are refused while the parameter does not allow them.
                Assert.Equal(new[] { "Código do item de estoque não informado para o item 1!", "Código do item de estoque não informado para o item 2!" },
                             new OrdemDeCompraIntegracaoValidator(repositorio).ValidaOrdem(ordem()));
                grava(new BasicEntity[] { new ParametroDeSistemaEntity { Nome = "PERMITIR_ORDENS_DE_COMPRA_SEM_CODIGO_ITEM", Valor = "S" } });
                cache.ParametrosDeSistema = null;
                Assert.Equal(new[] { "Nome do produto não informado para o item 2!" }, new OrdemDeCompraIntegracaoValidator(repositorio).ValidaOrdem(ordem()));

                var coerente = ordem();
                coerente.Itens[1].NomeDoProduto = "Y";
                Assert.Empty(new OrdemDeCompraIntegracaoValidator(repositorio).ValidaOrdem(coerente));

                var errada = ordem();
                errada.Itens[1].NomeDoProduto = "Y";
                errada.Data = DateTime.Today.AddDays(1).ToString("dd/MM/yyyy");
                errada.TipoDeOrdem = "Doação";
                errada.IdEmpresa = inativa.Id;
                errada.IdFornecedor = cliente.Id;
                errada.FormaDePagamento = "Escambo";
                errada.ValorBruto = 26m;
                errada.Itens[0].Destino = "Consumo";
                errada.Itens[1].ValorLiquido = 4m;
                errada.EnderecoDeEntrega = new OrdemDeCompraIntegracaoRequestDTO.EnderecoDTO { Estado = "RGS", Cep = "123" };
                errada.Parcelas.Add(new OrdemDeCompraIntegracaoRequestDTO.ParcelaDTO { NumeroParcela = 2, DataVencimento = DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy"), Valor = 0m });
                errada.Parcelas.Add(new OrdemDeCompraIntegracaoRequestDTO.ParcelaDTO { NumeroParcela = 3, DataVencimento = "x", Valor = 1m });
                Assert.Equal(new[]
                {
                    "Data não pode ser posterior a hoje!", "Tipo de ordem inválido!", "Empresa inativa!", "Cadastro não identificado como fornecedor!", "Forma de pagamento inválida!",
                    "Valor bruto da ordem de compra não confere com a soma dos itens!",
                    "Estado do endereço de entrega deve ter 2 caracteres!", "CEP do endereço de entrega não é válido!",
                    "Destino inválido para o item 1!", "Destino incompatível com o tipo de ordem para o item 2!",
                    "Valor líquido do item 2 não confere com o valor bruto e os descontos!",
                    "O número máximo de parcelas é 2!", "Valor não informado para a parcela 2!", "Parcela 2 já está vencida!", "Vencimento da parcela 3 não informado!",
                    "Os vencimentos das parcelas estão fora da ordem cronológica!", "O valor total das parcelas difere do valor da ordem!"
                }, new OrdemDeCompraIntegracaoValidator(repositorio).ValidaOrdem(errada));

                var semParcelas = ordem();
                semParcelas.Parcelas = null;
                Assert.Equal("Parcelas não informadas!", Assert.Throws<Exception>(() => new OrdemDeCompraIntegracaoValidator(repositorio).ValidaOrdem(semParcelas)).Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
