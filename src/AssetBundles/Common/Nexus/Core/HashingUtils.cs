/*
 * Lets a HashAlgorithm hash only the bytes an IByteView covers, in place.
 */
using System.Security.Cryptography;

namespace Common.Nexus {

  public static class HashingUtils {

    public static byte[] ComputeHash(this HashAlgorithm algorithm, IByteView view) {
      return algorithm.ComputeHash(view.Data, view.Offset, view.Count);
    }
  }
}
