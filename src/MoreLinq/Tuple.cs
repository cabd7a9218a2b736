using System;

namespace MoreLinq {
  /// <summary>
  /// Represents a tuple.
  /// </summary>

  /// <typeparam name="T1">The type of the object at position 1 of the tuple.</typeparam>

  public class Tuple<T1>
  {
    /// <summary>
    /// Initializes a new instance with the specified item.
    /// </summary>

    /// <param name="item1">The object at position 1.</param>

    public Tuple(T1 item1)
    {
      // Item1 also has a public setter, so the stored value can be replaced after construction.
      Item1 = item1;
    }

    /// <summary>
    /// Gets or sets the object at position 1 of the tuple.
    /// </summary>

    public T1 Item1 { get; set; }
  }
}
