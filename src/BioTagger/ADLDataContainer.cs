/*
 * Holds one set of devices and labels in two lists; the parameterless constructor starts both
 * lists empty, and the other constructor stores the lists it is given.
 */
using System.Collections.Generic;

namespace BioTagger
{
	public class ADLDataContainer
	{
		public List<ADLDevice> DeviceList { get; set; }
		public List<ADLLabel> LabelList { get; set; }

		private ADLDataContainer()
		{
			DeviceList = new List<ADLDevice>();
			LabelList = new List<ADLLabel>();
		}
		public ADLDataContainer(List<ADLDevice> deviceList, List<ADLLabel> labelList)
		{
			DeviceList = deviceList;
			LabelList = labelList;
		}
	}
}
