/*
 * Carries supplier invoices together with the records each note points to, plus a dictionary of
 * storage locations keyed by id. Each Nota holds only the ids of its storage locations, while the
 * locations themselves sit once in LocaisDeArmazenagem. The caller fills both collections and then
 * calls Normaliza. Normaliza sorts the notes and drops the dictionary entries that no note refers
 * to, replacing both collections with new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A list of supplier invoices (NF de entrada) with their company, supplier and client, and
    /// the storage locations their items enter, once each.
    /// </summary>
    public class NotasFiscaisDeEntradaDTO
    {
        /// <summary>
        /// Must be non-null before Normaliza, which reads it and then assigns a new sorted list in
        /// its place, so references held to the old list do not see the result.
        /// </summary>
        public List<Nota> Notas { get; set; }
        /// <summary>
        /// Keyed by location id and must be non-null for Normaliza, which replaces it with a new
        /// dictionary holding only the keys found in the notes.
        /// </summary>
        public Dictionary<int, LocalDeArmazenagem> LocaisDeArmazenagem { get; set; }

        /// <summary>
        /// Orders the notes by entry date and number, and keeps of the storage locations only
        /// those the notes' items enter.
        /// </summary>
        public void Normaliza()
        {
            // Ties on entry date fall to the invoice number and then to Id, so the result does not
            // depend on the order the notes arrived in; for example, two notes entered the same
            // day with numbers 120 and 95 come out as 95, 120.
            Notas = Notas.OrderBy(n => n.DataDeEntrada).ThenBy(n => n.NumeroNotaFiscal).ThenBy(n => n.Id).ToList();
            // The HashSet merges ids repeated across notes; every note's IdsLocaisDeArmazenagem
            // must be non-null for SelectMany to enumerate it.
            var idsLocais = new HashSet<int>(Notas.SelectMany(n => n.IdsLocaisDeArmazenagem));
            // Only filters: with notes referring to 3 and 5 and a dictionary holding 1, 3 and 7,
            // the result holds 3 alone, and id 5 gets no entry because nothing here creates
            // locations.
            LocaisDeArmazenagem = LocaisDeArmazenagem.Where(l => idsLocais.Contains(l.Key)).ToDictionary(l => l.Key, l => l.Value);
        }

        /// <summary>
        /// Pairs each foreign id with an object for the related record (IdEmpresa with Empresa and
        /// so on); nothing here keeps the two in step.
        /// </summary>
        public class Nota
        {
            public int Id { get; set; }
            public int IdEmpresa { get; set; }
            public Empresa Empresa { get; set; }
            public int IdFornecedor { get; set; }
            public Fornecedor Fornecedor { get; set; }
            public int IdMunicipioDoFornecedor { get; set; }
            public Municipio MunicipioDoFornecedor { get; set; }
            public int? IdCliente { get; set; }
            public Cliente Cliente { get; set; }
            public int? IdInscricaoEstadual { get; set; }
            public InscricaoEstadual InscricaoEstadual { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
            public UnidadeDeNegocio UnidadeDeNegocio { get; set; }
            public int IdTipoDeEntrada { get; set; }
            public int? IdConhecimentoDeTransporte { get; set; }
            public string ChaveDeAcesso { get; set; }
            public string CodigoDocumentoFiscalIcms { get; set; }
            public DateTime DataDeEmissao { get; set; }
            public DateTime DataDeEntrada { get; set; }
            public DateTime? DataDeVencimento { get; set; }
            public int NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public int? ModalidadeFrete { get; set; }
            public int? SituacaoDeCompraSemOrdem { get; set; }
            public string Tag1 { get; set; }
            public decimal ValorBruto { get; set; }
            public decimal ValorLiquido { get; set; }
            public decimal ValorContasAPagar { get; set; }
            public decimal? ValorTotalLiquidoFrete { get; set; }
            public List<int> IdsLocaisDeArmazenagem { get; set; }
            public List<int> NumerosDasOrdensDeCompra { get; set; }
            public List<string> NumerosDosPedidos { get; set; }
        }

        public class Empresa
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class Fornecedor
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public string NomeFantasia { get; set; }
            public string Cnpj { get; set; }
            public string Cpf { get; set; }
            public string NumeraDaInscricaoEstadual { get; set; }
        }

        public class Cliente
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class Municipio
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public string CodigoIbge { get; set; }
            public int IdEstado { get; set; }
            public string SiglaDoEstado { get; set; }
        }

        public class InscricaoEstadual
        {
            public int Id { get; set; }
            public string Numero { get; set; }
        }

        public class UnidadeDeNegocio
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class LocalDeArmazenagem
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }
    }
}
