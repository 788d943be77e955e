/*
 * Owns the one network client, turns outgoing messages into header-prefixed packets, and routes
 * incoming packets to controllers that produce models. Update must be called every frame. It sends
 * the account check once a connection is up, counts down the connect timeout, dispatches received
 * data, and raises a reconnect dialog when the client asks for one. Messages sent with showBox are
 * kept in a pending list until a reply of the same type closes them. After a reconnect,
 * ReconnectSend replays that list. FindControllerHandler hands each decoded packet to the first
 * controller that claims its type, then queues the resulting model on MyModelManager.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf.Meta;
using UnityEngine;

public class MyNetManager : mySingleton<MyNetManager>
{
    /// <summary>
    /// Static, so FindControllerHandler can search it without an instance. Order matters, because
    /// the first controller that returns a model wins.
    /// </summary>
    public static List<control.Controller> m_ControllerList = new List<control.Controller>();
    private bool _bConnecting = false;
    private float _fConnectTime = 0;
    protected float _fSendKeepAliveTime = 0;
    public bool m_bAutonReconnect = false;
    public MyNet.MyNetClient NetClient = new MyNet.MyNetClient();
    public string ip = "192.168.1.110";
    public int port;
    public bool isLoginConnect;
    public bool isLogin;     

    public ProtoModelSerializerCreator serizlizer = new ProtoModelSerializerCreator();
    /// <summary>
    /// Messages sent with showBox that still await a reply. A reply removes them by matching its
    /// packet type against the stored cmd.
    /// </summary>
    List<MeassageBuffer> mList = new List<MeassageBuffer>();

    public control.GoodsController goodsController = new control.GoodsController();
    public control.AuthController authcontroller = new control.AuthController();
    public control.HeroController heroController = new control.HeroController();
    public control.DungeonController dungeonController = new control.DungeonController();
    public control.TaskController taskController = new control.TaskController();
    public control.PlayerController playerController = new control.PlayerController();
    public control.MailController mailController = new control.MailController();
    public control.TowerController towerController = new control.TowerController();
    public control.SkillController skillController = new control.SkillController();
    public control.TodolistController todolistController = new control.TodolistController();
    public control.ArenaController arenaController = new control.ArenaController();
    public ChatController chatController = new ChatController();

    public MyNetManager()
    {

    }
    public bool Connect(string strIP, int iPort)
    {
        if (!NetClient.Open(strIP, iPort))
        {
            NetClient.m_iErrorStep = 9;
            return false;
        }

        m_bAutonReconnect = false;
        _bConnecting = true;
        // Connect timeout, reduced by the deltaTime passed to Update. When it reaches zero, Update
        // calls NetClient.Disconnect.
        _fConnectTime = 10;
       
        mySingleton<MyUIManager>.Instance.UI_TopTint.Message(mySingleton<MyLanguageManager>.Instance.GetSysText("system_connecting"));
        Debug.Log("Connecting .....");
       
        return true;
    }

    void _CheckNetError()
    {
        // The flag is cleared so the dialog appears once. Clearing isLoginConnect makes the next
        // connected Update send the account check again.
        if (NetClient.m_bReConnect)
        {
            _bConnecting = false;
            NetClient.m_bReConnect = false;
            isLoginConnect = false;
            //消息框 重新连接
            mySingleton<MyUIManager>.Instance.UI_FatalMessage.Message(mySingleton<MyLanguageManager>.Instance.GetSysText("system_connect_failed"), mySingleton<MyLanguageManager>.Instance.GetSysText("system_ok"), _NetReconnect);

        }
    }

    /// <summary>
    /// Reconnection goes through the model queue, using the ip and port stored on this manager.
    /// </summary>
    void _NetReconnect()
    {
        mySingleton<MyModelManager>.Instance.AddModel(new model.ConnectServerModel(ip, port));
    }

    class MeassageBuffer
    {
        public ushort id;
        public byte[] packet_data;
        public bool isShowBox;
    }

    
    /// <summary>
    /// Removes only the first match. Two pending messages with id 5 need two replies of type 5
    /// before both are gone.
    /// </summary>
    void removeBuffer(int id)
    {
        for(int i=0;i<mList.Count;i++)
        {
            if(mList[i].id == id)
            {
                mList.RemoveAt(i);
                break;
            }
        }
    }

    public bool BufferIsEmpty
    {
        get
        {
            return mList.Count == 0;
        }
    }
    /// <summary>
    /// Passes isResend as true so the replayed messages are not added to mList a second time. The
    /// list itself is left as it was.
    /// </summary>
    public void ReconnectSend()
    {
        foreach (MeassageBuffer mb in mList)
        {
            myDebug.Log("重新发送:" + mb.id);
            Send(mb.id, mb.packet_data, true ,true);
        }
    }
    /// <summary>
    /// The last argument is 1 when isLogin is set and 0 otherwise. Setting isLoginConnect stops
    /// Update from sending the check again on every frame.
    /// </summary>
    public void ReconnectLogin()
    {
        if(isLogin)
        {
            mySingleton<MyNetManager>.Instance.authcontroller.CheckAccount(mySingleton<UserInfo>.Instance.accid, mySingleton<UserInfo>.Instance.timestamp, mySingleton<UserInfo>.Instance.safecode, 1);
        }
        else
        {
            mySingleton<MyNetManager>.Instance.authcontroller.CheckAccount(mySingleton<UserInfo>.Instance.accid, mySingleton<UserInfo>.Instance.timestamp, mySingleton<UserInfo>.Instance.safecode, 0);
        }
        isLoginConnect = true;
    }

    public bool p_bConnecting { get { return _bConnecting; } set { _bConnecting = value; } }

    public void Close()
    {
        _bConnecting = false;
        NetClient.Close();
        myDebug.Log("Connecting .....Close");
    }
    public void Send(ushort cmd, object obj, bool showBox = true)
    {
        myDebug.ProtoLog(cmd, obj);
        MemoryStream memorys = new MemoryStream();
        serizlizer.Serialize(memorys, obj);
        Send(cmd, memorys, showBox);
    }

    /// <summary>
    /// Builds the wire packet: the first 4 bytes come from the serialized PacketBase, followed by
    /// the payload. A 10-byte payload gives body_size 14 and a 14-byte buffer, with the payload in
    /// bytes 4–13. body_size is a ushort, so the payload must stay under 65532 bytes.
    /// </summary>
    public void Send(ushort cmd, MemoryStream stream,bool showBox = true)
    {
        Debug.Log(cmd+" "+ stream.Length+"bytes");
        byte[] b_stream = stream.ToArray();

        //add 包头
        mypacket.PacketBase Base = new mypacket.PacketBase();
        Base.type = cmd;
        Base.body_size = (ushort)(b_stream.Length+4);
        MyNet.ByteStream writer = new MyNet.ByteStream();
        Base.Serialize(ref writer);
        byte[] buffer = new byte[Base.body_size];
        System.Array.Copy(writer.Data, buffer, 4);
        System.Array.Copy(b_stream, 0, buffer, 4, b_stream.Length);

        Send(cmd, buffer, showBox);
    }

    /// <summary>
    /// With showBox, the packet is recorded as pending and the connecting tint is shown. isResend
    /// skips the recording for packets that are already in mList.
    /// </summary>
    public void Send(ushort cmd, byte[] packet_data, bool showBox = true, bool isResend = false)
	{
        if ( showBox)
        {
            MeassageBuffer mb = new MeassageBuffer();
            mb.id = cmd;
            mb.packet_data = packet_data;
            if (!isResend)
            {
                mList.Add(mb);
            }
            if (mySingleton<MyUIManager>.Instance.UI_TopTint != null) mySingleton<MyUIManager>.Instance.UI_TopTint.Message(mySingleton<MyLanguageManager>.Instance.GetSysText("system_connecting"));
        }

          NetClient.Send(packet_data);
    }

    /// <summary>
    /// Header-only message with body_size 4. writer.Data is sent as it is, with no payload
    /// appended.
    /// </summary>
    public void Send(ushort cmd ,bool showBox = true)
    {
        myDebug.ProtoLog(cmd);
        //add 包头
        mypacket.PacketBase Base = new mypacket.PacketBase();
        Base.type = cmd;
        Base.body_size = 4;

        MyNet.ByteStream writer = new MyNet.ByteStream();
        Base.Serialize(ref writer);
        Send(cmd, writer.Data, showBox);
    }

    public void Update(float deltaTime)
	{

		// Runs on every frame while connected and isLoginConnect is false. ReconnectLogin sets
		// isLoginConnect, so the check goes out once per connection.
		if( NetClient.p_IsConnected == true && !isLoginConnect){
			mySingleton<MyNetManager>.Instance.ReconnectLogin();
		}
		
        if (_bConnecting)
        {
            _fConnectTime -= deltaTime;
            if (_fConnectTime <= 0)
                NetClient.Disconnect(8, true);
        }
        // Dispatch comes before _CheckNetError, so a reconnect request raised during dispatch is
        // handled in the same frame.
        NetClient.Dispatch();
        _CheckNetError();
               
    }

    public static void FindControllerHandler(MyNet.MyNetReceiveResult result)
    {
        model.Model model = null;
        foreach(control.Controller controller in m_ControllerList)
        {
            // The first controller that returns a non-null model for the packet type handles the
            // packet, and the loop then stops.
            model = controller.PaketMessageHandler((mypacket.PacketType)result.m_iType);
            if(model != null)
            {
                // Only models flagged m_bCloseBox clear their pending entry. The tint closes once
                // nothing is left pending.
                if( model.m_bCloseBox )
                {
                    mySingleton<MyNetManager>.Instance.removeBuffer(result.m_iType);
                    if(mySingleton<MyNetManager>.Instance.BufferIsEmpty && mySingleton<MyUIManager>.Instance.UI_TopTint != null)
                    {
                        mySingleton<MyUIManager>.Instance.UI_TopTint.Close();
                    }
                }
                // Skips the 4-byte header so the model only sees the payload.
                MemoryStream memory = new MemoryStream(result.m_Data, 4, result.m_Data.Length - 4);
                model.setData(memory);
                mySingleton<MyModelManager>.Instance.AddModel(model);
                break;
            }
        }
		if (model == null) {
			myDebug.LogError("没发现包类型(" + result.m_iType.ToString() + ")");
		}

    }
    public static void AddController(control.Controller controller)
    {
        m_ControllerList.Add(controller);
    }
}
