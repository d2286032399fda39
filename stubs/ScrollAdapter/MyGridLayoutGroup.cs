// Stand-in for the scroll-view adapter package's grid namespace (frame8.Logic.Misc.Visual.UI.MyGridLayoutGroup):
// ScrollStageViewsHolder imports it and uses none of its types, so it is declared empty.
namespace frame8.Logic.Misc.Visual.UI.MyGridLayoutGroup
{
}
