namespace LANNOLOR.DB4CLR
{

/// <summary>
/// A field of a record, as handed to the Init callback and IDB4Record.RecordFieldArray.
/// </summary>
public class DB4Fld
{
}

}
