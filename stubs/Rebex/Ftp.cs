// Stand-in for Rebex.Net.Ftp and Rebex.Net.FtpException (Rebex FTP): hands on to FluentFTP.
// The server is always the host:port in the FTP_SERVER setting; without it nothing is contacted.
using System;
using System.Net;
using Android;
using FluentFTP;

namespace Rebex.Net
{
    public class FtpException : Exception
    {
        public FtpException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public class Ftp : IDisposable
    {
        FtpClient client;

        public bool IsConnected
        {
            // Here this is true as soon as Connect has made a client, before any connection
            // exists. Rebex reports whether the session is actually connected.
            get { return client != null; }
        }

        public void Connect(string serverName)
        {
            string server = HostEnv.Setting("FTP_SERVER");
            if (string.IsNullOrEmpty(server))
                throw new FtpException("Cannot connect to " + serverName + ": no FTP server is reachable.");
            int colon = server.LastIndexOf(':');
            // Only the client object is built here, and the serverName argument is not used. The
            // network connection is opened in Login, whereas Rebex's Connect opens it itself. A
            // missing or non-numeric port after the last colon makes int.Parse throw.
            client = colon < 0 ? new FtpClient(server) : new FtpClient(server.Substring(0, colon), int.Parse(server.Substring(colon + 1)));
        }

        public void Login(string userName, string password)
        {
            Run(() =>
            {
                client.Credentials = new NetworkCredential(userName, password);
                client.Connect();
                return true;
            });
        }

        public bool FileExists(string remotePath)
        {
            return Run(() => client.FileExists(remotePath));
        }

        public void DeleteFile(string remotePath)
        {
            Run(() =>
            {
                client.DeleteFile(remotePath);
                return true;
            });
        }

        public long GetFile(string remotePath, string localPath)
        {
            return Run(() =>
            {
                if (client.DownloadFile(localPath, remotePath) == FtpStatus.Failed)
                    throw new FtpException("Cannot download " + remotePath);
                return new System.IO.FileInfo(localPath).Length;
            });
        }

        public DateTime GetFileDateTime(string remotePath)
        {
            return Run(() => client.GetModifiedTime(remotePath));
        }

        public void Disconnect()
        {
            if (client != null)
            {
                client.Disconnect();
                client.Dispose();
                client = null;
            }
        }

        public void Dispose()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }

        T Run<T>(Func<T> action)
        {
            if (client == null)
                throw new FtpException("Not connected.");
            try
            {
                return action();
            }
            catch (FtpException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new FtpException(e.Message, e);
            }
        }
    }
}
