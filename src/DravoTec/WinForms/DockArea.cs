namespace DravoTec.WinForms
{
   using System;

   /// <summary>
   /// The side an item is docked to; a value with all four side bits covers every side.
   /// </summary>
   [Flags]
   public enum DockArea
   {
      Left = 1,
      Top = 2,
      Right = 4,
      Bottom = 8,
   }

   public enum DockBorder
   {
      None,
      Client,
   }

   internal static class DockBorderEx
   {
      internal static bool IsAll(DockArea area)
      {
         const DockArea all = DockArea.Left | DockArea.Top | DockArea.Right | DockArea.Bottom;
         return (area & all) == all;
      }
   }
}
