/*
 * Describes a window on a byte array, with helpers that copy all or part of that window into a new
 * array of exactly the requested length.
 */
using System;

namespace Common.Nexus {
  /// <summary>A window on a byte array: Count bytes of Data from Offset.</summary>
  public interface IByteView {
    byte[] Data { get; }
    int Offset { get; }
    int Count { get; }
  }

  public static class ByteViewInterfaceUtils {

    /// <summary>
    /// skip is counted from Offset: with Offset 4, Count 10 and skip 3, the copy takes 7 bytes
    /// starting at index 7 of Data.
    /// </summary>
    public static byte[] MakeData(this IByteView view, int skip) {
      return MakeData(view.Data, view.Offset + skip, view.Count - skip);
    }

    public static byte[] MakeData(this IByteView view) {
      return MakeData(view.Data, view.Offset, view.Count);
    }

    public static byte[] MakeData(this IByteView view, int skip, int count) {
      return MakeData(view.Data, view.Offset + skip, count);
    }

    /// <summary>
    /// Buffer.BlockCopy throws ArgumentException when offset plus count runs past data, and a zero
    /// count gives an empty array.
    /// </summary>
    public static byte[] MakeData(this byte[] data, int offset, int count) {
      var newData = new byte[count];
      Buffer.BlockCopy(data, offset, newData, 0, count);
      return newData;
    }
  }
}
