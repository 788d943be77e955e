/// <summary>
/// 单例基类：每个类型一个实例，第一次使用时创建。
/// </summary>
public class mySingleton<T> where T : new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // For each T, the first read creates the instance, and every later read returns that
            // same one.
            if (_instance == null)
                _instance = new T();
            return _instance;
        }
    }
}
