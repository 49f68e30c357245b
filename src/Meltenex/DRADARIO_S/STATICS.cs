/*
 * Holds a static class whose single method has an empty body.
 */
namespace Meltenex.DRADARIO_S
{
    static class STATICS
    {
        public static void VPGNOTHING()
        {
        }
    }
}
