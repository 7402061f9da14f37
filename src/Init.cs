/*
 * Defines a callback that receives field definitions, an index, stream reader and writer, and a
 * record.
 */
namespace LANNOLOR.DB4CLR
{
    public delegate void Init(DB4Fld[] aFlds, short nIndex, System.IO.MemoryStream ms, System.IO.BinaryReader br, System.IO.BinaryWriter wr, IDB4Record rec);
}
