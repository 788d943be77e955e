using mypacket;
using model;

namespace control
{
    /// <summary>
    /// 控制器：发送请求，并为收到的包创建对应的Model。
    /// 每个功能区在自己的分部类里实现发送方法和 *Replies 分部方法。
    /// </summary>
    public abstract class Controller
    {
        protected Controller()
        {
            MyNetManager.AddController(this);
        }

        public Model PaketMessageHandler(PacketType type)
        {
            Model model = null;
            Replies(type, ref model);
            return model;
        }

        protected abstract void Replies(PacketType type, ref Model model);

        protected static MyNetManager Net { get { return mySingleton<MyNetManager>.Instance; } }
    }

    public partial class AuthController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class PlayerController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class HeroController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class GoodsController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class DungeonController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class TaskController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class MailController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class TowerController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class SkillController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class TodolistController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }

    public partial class ArenaController : Controller
    {
        protected override void Replies(PacketType type, ref Model model)
        {
            CoreReplies(type, ref model);
            AdventureReplies(type, ref model);
            ItemsReplies(type, ref model);
            MiscReplies(type, ref model);
            TutorialReplies(type, ref model);
        }

        partial void CoreReplies(PacketType type, ref Model model);
        partial void AdventureReplies(PacketType type, ref Model model);
        partial void ItemsReplies(PacketType type, ref Model model);
        partial void MiscReplies(PacketType type, ref Model model);
        partial void TutorialReplies(PacketType type, ref Model model);
    }
}

public partial class ChatController : control.Controller
{
    protected override void Replies(mypacket.PacketType type, ref model.Model model)
    {
        CoreReplies(type, ref model);
        AdventureReplies(type, ref model);
        ItemsReplies(type, ref model);
        MiscReplies(type, ref model);
        TutorialReplies(type, ref model);
    }

    partial void CoreReplies(mypacket.PacketType type, ref model.Model model);
    partial void AdventureReplies(mypacket.PacketType type, ref model.Model model);
    partial void ItemsReplies(mypacket.PacketType type, ref model.Model model);
    partial void MiscReplies(mypacket.PacketType type, ref model.Model model);
    partial void TutorialReplies(mypacket.PacketType type, ref model.Model model);
}
