/*
 * Lists three product identifiers, which take the implicit values 0, 1 and 2.
 */
namespace Meltenex.DRADARIO_S.SECURITY
{
    public enum PRODUCTS
    {
        GALTETIX,
        STT,
        Vidmak
    }
}
