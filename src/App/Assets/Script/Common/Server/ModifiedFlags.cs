namespace TorriRex.Model
{
   /// <summary>The user blocks (see UserBlock) that the shared model parts mark as modified.</summary>
   public static class ModifiedFlags {
      /// <summary>Achievement progress, stored in the Achieves block.</summary>
      public const int User = (int)UserBlock.Achieves;
      /// <summary>The daily bonus, stored in the GamePlay block.</summary>
      public const int Daylies = (int)UserBlock.GamePlay;
   }
}
