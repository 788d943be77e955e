/*
 * Queued to open a network connection: the constructor stores the server address and port, and
 * Update passes them to the net manager's Connect.
 */
using UnityEngine;

namespace model {
    public class ConnectServerModel:Model
    {
        private int _iPort;
        private string _strServerIP;

        public ConnectServerModel(string strServerIP, int iPort)
        {
            _strServerIP=strServerIP;
            _iPort=iPort;
        }

        public override bool Update()
        {
            mySingleton<MyNetManager>.Instance.Connect(_strServerIP,_iPort);
            return false;
        }
    }
}
