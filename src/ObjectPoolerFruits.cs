/// <summary>
/// The stage's pool of Fruit copies.
/// </summary>
public class ObjectPoolerFruits : ObjectPoolerComponent<Fruit>
{
}
