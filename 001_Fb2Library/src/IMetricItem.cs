/// <summary>
/// An item of a metric space: DistanceTree files and finds items by their distance to each other.
/// </summary>
internal interface IMetricItem<T>
{
    int DistanceTo(T other);
}
