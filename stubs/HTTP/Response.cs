// Stands in for the HTTP library's response: status, body as bytes / text / decoded JSON.
using System.Collections;
using System.Text;

namespace HTTP
{
	public class Response
	{
		public Request request;
		public int status;
		public byte[] bytes;

		bool decoded;
		object json;

		public string Text { get { return Encoding.UTF8.GetString(bytes); } }

		// The body decoded as a JSON object, or null when it is not one.
		public Hashtable Object { get { return Json() as Hashtable; } }

		// The body decoded as a JSON array, or null when it is not one.
		public ArrayList Array { get { return Json() as ArrayList; } }

		object Json()
		{
			if (!decoded)
			{
				bool success = true;
				json = JSON.JsonDecode(Text, ref success);
				decoded = true;
			}
			return json;
		}
	}
}
