/*
 * Reads and writes customers and suppliers, filling each read with data from the first recorded
 * address row. Consulta projects the main row, then carregaEndereco adds the state registration,
 * the municipality with its state, the street details, contact data and the country. The lookup by
 * document goes through Consulta, so both paths return the same shape. Salva copies the main
 * fields and records the state registration on the first address, creating that address when there
 * is none, so a new client and its address are inserted together on the next submit.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ClienteFornecedorRepository : RepositoryBase, IClienteFornecedorRepository
    {
        /// <summary>
        /// This projection covers the main row only; the address fields stay unset until
        /// carregaEndereco fills them.
        /// </summary>
        private IQueryable<ClienteFornecedorBO> QueryClientesFornecedores
        {
            get
            {
                return from clienteFornecedor in Db.GetTable<ClienteFornecedorEntity>()
                       select new ClienteFornecedorBO
                       {
                           Id = clienteFornecedor.Id,
                           Nome = clienteFornecedor.Nome,
                           NomeFantasia = clienteFornecedor.NomeFantasia,
                           Cnpj = clienteFornecedor.Cnpj,
                           Cpf = clienteFornecedor.Cpf,
                           IsFornecedor = clienteFornecedor.IsFornecedor,
                           Ativo = clienteFornecedor.Ativo,
                           TimeStamp = clienteFornecedor.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Returns null when no customer or supplier has this id.
        /// </summary>
        public ClienteFornecedorBO Consulta(int idClienteFornecedor)
        {
            ClienteFornecedorBO clienteFornecedor = QueryClientesFornecedores.Where(c => c.Id == idClienteFornecedor).FirstOrDefault();
            // An unknown id returns null without querying the address tables.
            if (clienteFornecedor != null)
            {
                carregaEndereco(clienteFornecedor);
            }
            return clienteFornecedor;
        }

        /// <summary>
        /// The state registration and municipality (with its state) of the first address recorded, and the rest of that address (the client's on the NF-e).
        /// </summary>
        private void carregaEndereco(ClienteFornecedorBO clienteFornecedor)
        {
            // The first address is the one with the lowest address Id; with no address at all, the
            // address fields keep their defaults.
            var endereco = Db.GetTable<EnderecoDeClienteFornecedorEntity>().Where(e => e.IdClienteFornecedor == clienteFornecedor.Id).OrderBy(e => e.Id).FirstOrDefault();
            if (endereco == null)
            {
                return;
            }
            clienteFornecedor.InscricaoEstadual = endereco.InscricaoEstadual;
            clienteFornecedor.IdMunicipio = endereco.IdMunicipio;
            // This is an inner join, so when the municipality id has no match, or its state is
            // missing, the query finds no row and Municipio stays null.
            clienteFornecedor.Municipio = (from municipio in Db.GetTable<MunicipioEntity>()
                                           join estado in Db.GetTable<UnidadeDaFederacaoEntity>() on municipio.IdEstado equals estado.Id
                                           where municipio.Id == endereco.IdMunicipio
                                           select new MunicipioBO
                                           {
                                               Id = municipio.Id,
                                               Nome = municipio.Nome,
                                               CodigoIBGE = municipio.CodigoIBGE,
                                               IdEstado = municipio.IdEstado,
                                               Estado = new UnidadeDaFederacaoBO { Id = estado.Id, Sigla = estado.Sigla, Nome = estado.Nome }
                                           }).FirstOrDefault();
            clienteFornecedor.InscricaoMunicipal = endereco.InscricaoMunicipal;
            clienteFornecedor.Logradouro = endereco.Logradouro;
            clienteFornecedor.Numero = endereco.Numero;
            clienteFornecedor.Complemento = endereco.Complemento;
            clienteFornecedor.Bairro = endereco.Bairro;
            clienteFornecedor.Cep = endereco.Cep;
            clienteFornecedor.Telefone = endereco.Telefone;
            clienteFornecedor.EmailNFe = endereco.EmailNFe;
            // The country is optional; without IdPais, Pais stays unset.
            if (endereco.IdPais.HasValue)
            {
                // The value is copied to a local, so the query compares against a plain int.
                var idPais = endereco.IdPais.Value;
                clienteFornecedor.Pais = Db.GetTable<PaisEntity>().Cast<PaisEntity>().Where(p => p.Id == idPais)
                    .Select(p => new PaisBO { Id = p.Id, Nome = p.Nome, CodigoISO = p.CodigoISO, CodigoRFB = p.CodigoRFB }).FirstOrDefault();
            }
        }

        public ClienteFornecedorBO ConsultaPeloCnpjCpfInscricaoEstadual(string cnpj, string cpf, string inscricaoEstadual)
        {
            // Blank values become null so that whitespace cannot match, and other values are
            // trimmed: " 123 " searches for "123".
            cnpj = string.IsNullOrWhiteSpace(cnpj) ? null : cnpj.Trim();
            cpf = string.IsNullOrWhiteSpace(cpf) ? null : cpf.Trim();
            // With neither a CNPJ nor a CPF there is nothing to search by.
            if (cnpj == null && cpf == null)
                return null;
            // A blank state registration drops that condition; it is not matched as an empty
            // value.
            var ie = string.IsNullOrWhiteSpace(inscricaoEstadual) ? null : inscricaoEstadual.Trim();
            var enderecos = Db.GetTable<EnderecoDeClienteFornecedorEntity>();
            // The CNPJ wins when both are given, and the CPF is then ignored. When a registration
            // is given, any address of the client (not only the first) must carry it. Among
            // several matches, the lowest Id is taken.
            var id = Db.GetTable<ClienteFornecedorEntity>()
                .Where(c => (cnpj != null ? c.Cnpj == cnpj : c.Cpf == cpf)
                            && (ie == null || enderecos.Any(e => e.IdClienteFornecedor == c.Id && e.InscricaoEstadual == ie)))
                .OrderBy(c => c.Id).Select(c => (int?)c.Id).FirstOrDefault();
            // The full read goes through Consulta, so the result carries the same address data as
            // a direct lookup.
            return id == null ? null : Consulta(id.Value);
        }

        /// <summary>
        /// Id 0 inserts; any other Id must exist. The change is written by the next SubmitChanges,
        /// which also hands the generated Id and TimeStamp back to the business object.
        /// </summary>
        public void Salva(ClienteFornecedorBO clienteFornecedor)
        {
            ClienteFornecedorEntity entity;
            if (clienteFornecedor.Id == 0)
            {
                entity = new ClienteFornecedorEntity();
                Db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<ClienteFornecedorEntity>()
                    .Cast<ClienteFornecedorEntity>()
                    .Where(c => c.Id == clienteFornecedor.Id)
                    .FirstOrDefault();
                if (entity == null)
                    throw new Exception($"Cliente/fornecedor {clienteFornecedor.Id} não encontrado!");
            }
            adapta(clienteFornecedor, entity);
            entity.PropertyChanged += clienteFornecedor.EntityChanged;
            // Takes the entity because a new address follows the client's key through that
            // entity's change event.
            salvaInscricaoEstadual(clienteFornecedor, entity);
        }

        /// <summary>
        /// A state registration given to a client without an address gets it on a first address;
        /// one that differs from its first address's is written there.
        /// </summary>
        private void salvaInscricaoEstadual(ClienteFornecedorBO bo, ClienteFornecedorEntity entity)
        {
            // A blank registration leaves the addresses untouched; this method never clears an
            // existing registration.
            if (string.IsNullOrWhiteSpace(bo.InscricaoEstadual))
                return;
            // A new client has no rows yet, so there is no lookup. Otherwise the lowest-Id address
            // is used, the same one carregaEndereco reads back.
            var endereco = bo.Id == 0 ? null : Db.GetTable<EnderecoDeClienteFornecedorEntity>().Where(e => e.IdClienteFornecedor == bo.Id).OrderBy(e => e.Id).FirstOrDefault();
            if (endereco == null)
            {
                // For a new client bo.Id is still 0 at this point, which is why the handler below
                // is needed.
                endereco = new EnderecoDeClienteFornecedorEntity { IdClienteFornecedor = bo.Id };
                var novo = endereco;
                // When the client's Id property changes on submit, the new address takes the same
                // value, so it points at the key the database assigned.
                entity.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(ClienteFornecedorEntity.Id)) novo.IdClienteFornecedor = ((ClienteFornecedorEntity)sender).Id; };
                Db.GetTable<EnderecoDeClienteFornecedorEntity>().InsertOnSubmit(endereco);
            }
            // The registration is stored trimmed; on an existing address only this field is
            // changed.
            endereco.InscricaoEstadual = bo.InscricaoEstadual.Trim();
        }

        /// <summary>
        /// Copies the main-row fields only; of the address data, only the state registration is
        /// saved, and that is done by salvaInscricaoEstadual.
        /// </summary>
        private void adapta(ClienteFornecedorBO bo, ClienteFornecedorEntity entity)
        {
            entity.Nome = bo.Nome;
            entity.NomeFantasia = bo.NomeFantasia;
            entity.Cnpj = bo.Cnpj;
            entity.Cpf = bo.Cpf;
            entity.IsFornecedor = bo.IsFornecedor;
            entity.Ativo = bo.Ativo;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
