/*
 * Singleton holding two lazily created HTTP connectors. Each is built on first property access and
 * set to run one request at a time in FIFO queue order. The network and native connectors are
 * configured the same way but kept as separate instances.
 */
using UnityEngine;
using Misc.Networking.Rpc;

public class MyHttpConnector :  mySingleton<MyHttpConnector>
{
    HttpConnector _NetworkConnector;

    public HttpConnector NetworkConnector
    {
        get
        {
            if (_NetworkConnector == null)
                CreateNetworkConnector();
            return _NetworkConnector;
        }
    }
	
    //资源配置使用的:(限制并发数,并有队列控制)
	HttpConnector _NativeConnector;
	
	public HttpConnector NativeConnector
	{
		get
		{
			if ( _NativeConnector == null)
				CreateNativeConnector();
			return _NativeConnector;
		}
	}

    void OnConnectFault(object fault)
    {
        Debug.LogError("connect fault: " + fault);
    }

    void CreateNetworkConnector()
    {
        _NetworkConnector = new HttpConnector()
        {
            ConcurencyMode = ConcurencyMode.FifoQueued,
            MaxConcurrentRequests = 1,
        };
    }
	
	void CreateNativeConnector()
	{
		_NativeConnector = new HttpConnector()
        {
            MaxConcurrentRequests = 1,
            ConcurencyMode = ConcurencyMode.FifoQueued,
        };
	}
}
