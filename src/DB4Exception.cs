namespace LANNOLOR.DB4CLR 
{
using System;

//-------------------------------------------------------
// The exception the wrapper throws when it is misused,
// such as a session called from another thread.
//-------------------------------------------------------
public class DB4Exception : Exception
{
	public DB4Exception(string strMessage) : base(strMessage)
	{
	}
}

}
