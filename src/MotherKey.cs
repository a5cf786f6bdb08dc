/*
 * Mother key selectors numbered 1 to 12; the listed order is not numeric order.
 */
namespace RentaRa.WICReader
{
    public enum MotherKey
    {
        MKAUTH = 11,
        MKCARDSC1 = 1,
        MKCARDSC2 = 2,
        MKSIGN = 12,
        MKWICSC0 = 3,
        MKWICSC1 = 4,
        MKWICSC2 = 5,
        MKWICSC3 = 6,
        MKWICSC4 = 7,
        MKWICSC5 = 8,
        MKWICSC6 = 9,
        MKWICSC7 = 10
    }
}
