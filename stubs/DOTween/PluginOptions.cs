// Stand-in for DOTween's plug-in option structs (DG.Tweening.Plugins.Options), used only as TweenerCore type arguments.
namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
}
