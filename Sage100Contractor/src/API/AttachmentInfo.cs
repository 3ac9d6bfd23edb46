/*
 * Holds the fields of one subcontract attachment, serialized by SubcontractInfo.ToXML.
 */
using BrineTia.Common;

namespace BrineTia.BuyOut.PlugIns.API
{
	public class AttachmentInfo
	{
		public string DocumentDescription { get; set; }
		public int Copies { get; set; }
		public bool IsAttachmentsReturned { get; set; }
		public string Memo { get; set; }
	}
}
