/*
 * One cell's unit list in the nearby-units chain. isValid marks where a reused chain ends.
 */
using System.Collections.Generic;

namespace V2
{
	public class NearByElementNode
	{
		public List<TroopUnit> list;
		public int listLen;
		public NearByElementNode next;
		public bool isValid;
	}
}
