/*
 * Sixteen-bit card file identifiers for the file tree; SelectFile takes them, as in FILEID.MF.
 */
namespace RentaRa.WICReader
{
    public enum FILEID : ushort
    {
        DFSYSTEM = 0x100,
        DFWIC = 0x1300,
        EFCARD = 0x101,
        EFCARDSC = 0x3f02,
        EFCLIENTCERT = 0x1305,
        EFCLIENTDEMOG = 0x1304,
        EFCLIENTIMMUN = 0x1306,
        EFHHDEMOG = 0x1303,
        EFISSUER = 0x102,
        EFWICADMIN = 0x1302,
        EFWICFP = 0x1307,
        EFWICFPACCESS = 0x1308,
        EFWICKEYS = 0x130a,
        EFWICTRANSCTR = 0x1309,
        MF = 0x3f00,
        /// <summary>
        /// NONE is zero, so default(FILEID) equals NONE.
        /// </summary>
        NONE = 0
    }
}
