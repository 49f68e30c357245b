/*
 * Groups the three short fields LPT_Nr, LPT_Adr and DNG_Cnt as one value type.
 */
namespace Meltenex.SECURITY
{
   public struct DNGINFO
   {
      public short LPT_Nr;
      public short LPT_Adr;
      public short DNG_Cnt;
   }
}
