/*
 * Defines the base class for network controllers and gives each feature area its controller type.
 * Each controller sends requests and, for every incoming packet, builds the model that fits its
 * type. A controller hands itself to MyNetManager when it is constructed. After that, a packet
 * type goes into PaketMessageHandler, which asks Replies for a model. Feature files add send
 * methods and Replies code through partial classes.
 */
using mypacket;
using model;

namespace control
{
    /// <summary>
    /// 控制器：发送请求，并为收到的包创建对应的Model。
    /// 各功能区在自己的分部类里写发送方法和回复的映射。
    /// </summary>
    public abstract class Controller
    {
        protected Controller()
        {
            // Runs in every subclass's constructor, so a controller is handed to MyNetManager as
            // soon as it is created.
            MyNetManager.AddController(this);
        }

        public Model PaketMessageHandler(PacketType type)
        {
            // Starts as null, so a packet type that no Replies case matches gives null to the
            // caller.
            Model model = null;
            Replies(type, ref model);
            return model;
        }

        protected abstract void Replies(PacketType type, ref Model model);

        /// <summary>
        /// Looks up the singleton on every access rather than caching it.
        /// </summary>
        protected static MyNetManager Net { get { return mySingleton<MyNetManager>.Instance; } }
    }

    /// 只有一个功能区映射回复的控制器：在该功能区的文件里重写 Replies
    public partial class AuthController : Controller { }
    public partial class HeroController : Controller { }
    public partial class DungeonController : Controller { }
    public partial class TaskController : Controller { }
    public partial class MailController : Controller { }
    public partial class TowerController : Controller { }
    public partial class SkillController : Controller { }
    public partial class TodolistController : Controller { }
    public partial class ArenaController : Controller { }

    /// 几个功能区都映射回复的控制器：每个功能区实现自己的分部方法
    public partial class PlayerController : Controller
    {
        /// <summary>
        /// The three feature methods run in this order, and each can set model. If two matched the
        /// same type, the later one's model would replace the earlier one's. A partial method with
        /// no body does nothing when called.
        /// </summary>
        protected override void Replies(PacketType type, ref Model model)
        {
            PlayerInfoReplies(type, ref model);
            ServicesReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void PlayerInfoReplies(PacketType type, ref Model model);
        partial void ServicesReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class GoodsController : Controller
    {
        /// <summary>
        /// Same scheme as PlayerController: goods, then chest and compose, then shop. The cases
        /// shown in these three methods do not overlap.
        /// </summary>
        protected override void Replies(PacketType type, ref Model model)
        {
            GoodsReplies(type, ref model);
            ChestAndComposeReplies(type, ref model);
            ShopReplies(type, ref model);
        }

        partial void GoodsReplies(PacketType type, ref Model model);
        partial void ChestAndComposeReplies(PacketType type, ref Model model);
        partial void ShopReplies(PacketType type, ref Model model);
    }
}

public partial class ChatController : control.Controller { }
