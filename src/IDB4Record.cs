/*
 * Sets the contract that record classes meet: they convert between a byte image and an object,
 * expose the key and layout data, and provide a stream, reader, writer and buffers.
 */
namespace LANNOLOR.DB4CLR 
{
using System;
using System.Security;
using System.IO;

/// <summary>
/// The interface that is implemented by Record classes.
/// </summary>
public interface IDB4Record
{

void SetByteArray(byte[] aRec, Int16 nRecLth);
void SetByteArrayNxt(byte[] aRec, Int16 nRecLth);
/// <summary>
/// Returns the record bytes and passes back their length separately, so callers can use the length
/// rather than the array's size.
/// </summary>
byte[] GetByteArray(out Int16 nRecLth);
bool IsCorrectType(byte[] aRec);
void PostRead();
byte[] RetrieveKey();
void SetEmpty();
void Initialize();
void InitKey();
void InitBitFldState(Int16 nIndex);
void ResetBitFldState(Int16 nIndex);
void InitUnusedBitFlds();
void InitConstants();

object[] ItemArray{get; set;}
Int16 RecVer{get;}
Int16 RecDefVer{get;}
Int16 KeyLth{get;}
Int16 CountKeyFields{get;}
DB4Fld[] RecordFieldArray{get;}
Int16 ExtraBytes{get;}
string RecordType{get;}

MemoryStream MemStream{get;}
BinaryReader BReader{get;}
BinaryWriter BWriter{get;}
byte[] ByteArray{get;}
bool Legacy{get;}
byte[] WorkBuffer{get;}
Int16 RecordLth{get;}

}
}
