// 这些文件引用了命名空间 Config、GameCore 和 App.Native（配置、核心和原生插件），
// 但没有用到其中的类型；声明这些命名空间使引用有效。
namespace Config
{
}

namespace GameCore
{
}

namespace App.Native
{
}
