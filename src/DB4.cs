namespace LANNOLOR.DB4CLR 
{
using System.Resources;

//-------------------------------------------------------
// Looks up the texts of the exceptions in the library's
// resource file DB4.resx.
//-------------------------------------------------------
internal class DB4
{
	private static ResourceManager m_ResMgr = new ResourceManager( typeof(DB4) );

	internal static string LookUpExpString( string strName )
	{
		return m_ResMgr.GetString( strName );
	}
}

}
