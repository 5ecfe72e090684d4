using System;
using System.Text;
using System.IO;

namespace galtaVan
{
	public class fileManager
	{
		public fileManager()
		{
		}

		public bool createRoomFile(string roomName,string targetFile,string aId,bool isPrivate)
		{
			// create xml Node
			System.IO.FileStream tmpFile = new System.IO.FileStream(targetFile,System.IO.FileMode.Create,System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);	
			System.IO.StreamWriter m_streamWriter = new System.IO.StreamWriter(tmpFile,System.Text.Encoding.UTF8); 			
			// xsl file is the same
			// the in part contains the node
			string txtToWrite="<?xml version=" + '"' + "1.0" + '"'+ " encoding="+ '"'+ "UTF-8" +'"' +   "?>" + '\r' + '\n';
				
			if(isPrivate)
			{
				txtToWrite=txtToWrite + "<!DOCTYPE GALTAVAN [<!ENTITY x0 " + '"' + roomName + '"' + '>' + " <!ENTITY x1 " + '"'+"yes"+ '"' + '>'+
					"<!ENTITY x3 " + '"' +  aId + '"' +"> <!ENTITY x4 " + '"'+ "Away from Chat" + '"' + '>' + "]>"
					+ '\r' + '\n';
			}
			else
			{
				txtToWrite=txtToWrite + "<!DOCTYPE GALTAVAN [<!ENTITY x0 " + '"' + roomName + '"' + '>' + " <!ENTITY x1 " + '"'+ System.DateTime.UtcNow +'"' +'>' 
					+ "<!ENTITY x2 " + '"' + "Announcer" + '"' + "> <!ENTITY x3 " + '"' +  aId + '"' +"> <!ENTITY x4 " + '"'+ "-------" + '"' + '>' + "]>"
					+ '\r' + '\n';
			}
			
			txtToWrite=txtToWrite + 					
					"<?xml-stylesheet type=" +'"' + "text/xsl" + '"'  + " href = " + '"' + "amMsgsRooms.xsl" +'"' +"?> " +
					"<amRoom> " +
					"<roomName> " + "&x0;"+ "</roomName>" +
					"<adate>" + "&x1;" + "</adate>" +
					"<userName>" + "&x2;" +"</userName>" +
					"<userId>" + "&x3;" + "</userId> " +
					"<message id=" + '\"' + "0" + '\"' +">en;en;en;&x4; </message>" +
					"</amRoom> \r\n"; 
				
			m_streamWriter.Write(txtToWrite); 
			m_streamWriter.Flush();
			m_streamWriter.Close();
			return true;
		}


		public bool deleteFile(string targetFile)
		{	
			try
			{
				System.IO.File.Delete(targetFile);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
