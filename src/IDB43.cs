namespace LANNOLOR.DB4CLR 
{
using System.Runtime.InteropServices;

//-------------------------------------------------------
// IDB43 contains the ability to clear the cache for a client.
//-------------------------------------------------------
internal interface IDB43
{

	//-------------------------------------------------------
	// 4.3 database portion of the DLL.  Database stuff for wide variety of
	// functions.
	//-------------------------------------------------------
	void ClearClientCache([Out] out short pRet);

}

}
