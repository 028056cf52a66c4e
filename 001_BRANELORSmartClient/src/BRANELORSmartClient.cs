/*
 * Wraps the server's two sync endpoints with RestSharp, each method building its own
 * JWT-authenticated client from the given address and token, so no state is kept between calls.
 * ImportaAbastecimentos fetches records with a GET and deserializes them into
 * AbastecimentosResponseDTO. EnviaStatus and RemoveAbastecimentoDaFila both POST an
 * AbastecimentosPayloadDTO to the same endpoint; the first reports only HTTP success, the second
 * sets one record to PENDENTE and throws unless the server confirms.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;

namespace BRANELORSmartClient
{
    public class BRANELORSmartClient
    {
        public AbastecimentosResponseDTO ImportaAbastecimentos(string enderecoDoServidor, string token)
        {
            var options = new RestClientOptions(enderecoDoServidor)
            {
                Authenticator = new JwtAuthenticator(token)
            };            
            var client = new RestClient(options);
            var request = new RestRequest()
            {
                Resource = "SvWebSincronizaAbastecimentos",
                Method = Method.Get,
            };
            // The start date and time are fixed constants, so every call sends the same window
            // start regardless of earlier imports.
            request.AddQueryParameter("formato", "json");
            request.AddQueryParameter("data_inicio", "01/08/2026");
            request.AddQueryParameter("hora_inicio", "00:01");

            var response = client.Execute(request);
            // A reply with a body is read even on an HTTP error, so the caller reports the
            // server's own code and message; only a reply without one fails here.
            if (string.IsNullOrWhiteSpace(response.Content))
            {
                throw new Exception(string.Format(
                    "BRANELORSmart: falha ao importar abastecimentos - {0} {1}",
                    response.StatusCode,
                    response.ErrorMessage).Trim());
            }
            // Invalid JSON makes JsonConvert throw here; a body that parses but lacks fields
            // yields null properties, so callers should check Status and Abastecimentos.
            AbastecimentosResponseDTO abastecimentos = JsonConvert.DeserializeObject<AbastecimentosResponseDTO>(response.Content);

            return abastecimentos;
        }

        public bool EnviaStatus(string enderecoDoServidor, string token, AbastecimentosPayloadDTO payload)
        {
            var options = new RestClientOptions(enderecoDoServidor)
            {
                Authenticator = new JwtAuthenticator(token)
            };
            var client = new RestClient(options);
            var request = new RestRequest()
            {
                Resource = "SvWebInformaSincronismoAbastecimentos?formato=json"
            };

            request.AddHeader("Content-Type", "application/json");
            request.AddStringBody(JsonConvert.SerializeObject(payload), DataFormat.Json);

            // Only the HTTP outcome is returned; the reply body, including any status code the
            // server puts there, is not inspected.
            var response = client.ExecutePost(request);

            return response.IsSuccessful;
        }

        // Re-marca como PENDENTE um abastecimento da fila BRANELORSmart.
        // Lanca excecao caso o servidor nao confirme a alteracao.
        public void RemoveAbastecimentoDaFila(string enderecoDoServidor, string token, string idAbastecimento, string motivo)
        {
            // Builds a one-entry payload of the same shape EnviaStatus posts, with the status
            // forced to PENDENTE and the reason in MotivoErro.
            var envelope = new AbastecimentosPayloadDTO
            {
                Abastecimentos = new System.Collections.Generic.List<AbastecimentoStatusDTO>
                {
                    new AbastecimentoStatusDTO
                    {
                        Id = idAbastecimento,
                        Status = StatusAbastecimento.Pendente,
                        MotivoErro = motivo
                    }
                }
            };

            var options = new RestClientOptions(enderecoDoServidor)
            {
                Authenticator = new JwtAuthenticator(token)
            };
            var client = new RestClient(options);
            var request = new RestRequest()
            {
                Resource = "SvWebInformaSincronismoAbastecimentos?formato=json"
            };

            request.AddHeader("Content-Type", "application/json");
            request.AddStringBody(JsonConvert.SerializeObject(envelope), DataFormat.Json);

            var response = client.ExecutePost(request);

            StatusDTO status = null;
            // A body that is not JSON is ignored so the HTTP check below still produces an error
            // instead of a JsonException.
            try
            {
                if (!string.IsNullOrWhiteSpace(response.Content))
                {
                    status = JsonConvert.DeserializeObject<AbastecimentosResponseDTO>(response.Content)?.Status;
                }
            }
            catch (JsonException)
            {
            }

            // The server's code is checked before the HTTP result so its message wins: a 200 reply
            // with codigo 002 and mensagem X throws "BRANELORSmart: 002 - X", while a missing code
            // falls through.
            if (status?.Codigo != null && status.Codigo != "001")
            {
                throw new Exception("BRANELORSmart: " + status.Codigo + " - " + status.Mensagem);
            }

            // Reached when the body had code 001 or none; a failed HTTP result still throws, and
            // Trim drops the trailing space left when ErrorMessage is null.
            if (!response.IsSuccessful)
            {
                throw new Exception(string.Format(
                    "BRANELORSmart: falha ao remover o abastecimento {0} da fila - {1} {2}",
                    idAbastecimento,
                    response.StatusCode,
                    response.ErrorMessage).Trim());
            }
        }
    }
}
