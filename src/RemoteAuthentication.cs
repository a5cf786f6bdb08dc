/*
 * Gets diversified keys from a remote service over a logged-in client connection. Initialize
 * connects once, and GetDiversifiedKeyValue reconnects whenever the client is missing or
 * disconnected. Terminate disconnects and clears the state, so a later Initialize connects again.
 */
using System;
using eWIC.Remote;
using RentaRa.Utils;

namespace RentaRa.WICReader
{
    public class RemoteAuthentication : IAuthentication
    {
        String _host;
        int _port;
        String _user;
        String _password;
        Client _client;
        bool _initialized;

        public RemoteAuthentication(String host, int port, String user, String password)
        {
            _host = host;
            _port = port;
            _user = user;
            _password = password;
        }

        #region IAuthentication Members

        public void Initialize()
        {
            if (!_initialized)
            {
                Connect();
            }
            // Reached only if Connect did not throw, so a failed login leaves the instance
            // uninitialized.
            _initialized = true;
        }

        public void Terminate()
        {
            if (_client != null)
            {
                _client.Disconnect();
                _client = null;
                _initialized = false;
            }
        }

        public byte[] GetDiversifiedKeyValue(byte[] PAN, MotherKey motherKey, byte[] data)
        {
            // Works even without Initialize, since a missing or dropped client triggers a fresh
            // connect and login.
            if (_client == null || !_client.IsConnected)
            {
                Connect();
            }

            // PAN and data are sent as hex strings and the mother key as its enum name; the
            // returned hex is decoded back to bytes.
            string pan = BinaryUtils.ByteArrayToHexString(PAN);
            string d = BinaryUtils.ByteArrayToHexString(data);
            string mk = motherKey.ToString();
            DiversifyKeyResult keyDiv = _client.DiversifyKey(pan, mk, d);

            if (keyDiv.Success == false)
            {
                throw new Exception("Diversification Error. " + keyDiv.ErrorMessage);
            }

            return BinaryUtils.HexStringToByteArray(keyDiv.KEYVALUE);
        }

        private void Connect()
        {
            _client = new Client(_host, _host, _port);
            _client.Connect();
            CommandResult loginResult = _client.Login(_user, _password);
            if (loginResult.Success == false)
            {
                // On a failed login the client is disconnected and cleared, so the next call
                // starts a new connection.
                _client.Disconnect();
                _client = null;
                throw new Exception("Authentication Error: " + loginResult.ErrorMessage);
            }
        }

        #endregion
    }
}
