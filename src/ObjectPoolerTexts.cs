/// <summary>
/// The stage's pool of TextPrice copies.
/// </summary>
public class ObjectPoolerTexts : ObjectPoolerComponent<TextPrice>
{
}
