/*
 * Connects to a local named pipe as a client, accepts it only if the pipe's owner is the current
 * Windows user, then exchanges whole objects over it with binary serialization. The constructor
 * connects and checks ownership, so an instance is usable right after construction.
 */
using System;
using System.IO.Pipes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;

namespace MitaLia
{
    public class PipeService
    {
        private readonly NamedPipeClientStream client;

        public PipeService()
        {
            this.client = new NamedPipeClientStream(
                ".",
                "Boletos",
                PipeDirection.InOut);

            // Waits at most 30 milliseconds for a listening server; if none answers in time, the
            // exception leaves the constructor.
            client.Connect(30);
            VerificaDonoDoPipe();
        }

        private void VerificaDonoDoPipe()
        {
            var dono = client.GetAccessControl().GetOwner(typeof(SecurityIdentifier));
            using (var identidade = WindowsIdentity.GetCurrent())
            {
                // Accepts the owner SID if it equals either the user SID or the owner SID of the
                // current process token.
                if (dono != null && (dono.Equals(identidade.User) || dono.Equals(identidade.Owner)))
                    return;
            }

            // Closes the stream before throwing, so a rejected pipe is not left open.
            client.Close();
            throw new UnauthorizedAccessException("O pipe não pertence ao usuário atual.");
        }

        public object GetMessage()
        {
            // Blocks until one complete serialized object has been read from the pipe.
            return new BinaryFormatter().Deserialize(client);
        }

        public void SendMessage(object message)
        {
            new BinaryFormatter().Serialize(client, message);
        }

        public void Close()
        {
            this.client.Close();
        }
    }
}
