/// <summary>
/// A collector or mine; resource is what it has collected.
/// </summary>
public class ResourceProducer : ResourceHolder<ResourceProducer>
{
}
