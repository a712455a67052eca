/*
 * Checks the rules under the option page: an OEM preset for the device mapping, how source device
 * descriptions work as hash keys, the row order of the mapping model, and the target device dialog
 * on OK without a selection. Tests that change the preset or the mapping restore it in a finally
 * block.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using _3S.ElreVia.Core.OEMCustomization;
using _3S.ElreVia.ObneLia;
using Xunit;

namespace ObneLia.Tests
{
	/// <summary>
	/// The rules under the option page and the device mapping.
	/// </summary>
	public class OptionRuleTests
	{
		public OptionRuleTests()
		{
			Assert.NotNull(Host.ObjectMgr);
		}

		[Fact]
		public void AnOemPresetReplacesTheMappingAndDropsBadKeys()
		{
			OEMCustomizationImpl.Singleton.SetValue("ObneLia", "DeviceMapping", new Dictionary<string, string>
			{
				{ "4711, 2.3.9.0", "4096, 1000 0001, 3.5.4.0, beta" },
				{ "4712, 2.3, 9", "no target" },
				{ "PLC, 2.3.9.0", "4096, 1000 0001, 3.5.4.0" },
				{ "4713", "4096, 1000 0001, 3.5.4.0" }
			});
			try
			{
				Hashtable ht = OptionsHelper.DeviceMapping;
				Assert.Equal(2, ht.Count);
				TargetDeviceDescription target = (TargetDeviceDescription)ht[new SourceDeviceDescription { Id = 4711, Version = "2.3.9.0" }];
				Assert.Equal(4096, target.TypeId);
				Assert.Equal("1000 0001", target.DeviceId);
				Assert.Equal("3.5.4.0, beta", target.Version);
				SourceDeviceDescription source = new SourceDeviceDescription { Id = 4712, Version = "2.3, 9" };
				Assert.True(ht.ContainsKey(source));
				Assert.Null(ht[source]);
			}
			finally
			{
				// Setting the preset to null lets later tests read the normal mapping again.
				OEMCustomizationImpl.Singleton.SetValue("ObneLia", "DeviceMapping", null);
			}
		}

		[Fact]
		public void SourceDescriptionsAreKeysByIdAndVersionOnly()
		{
			Hashtable ht = new Hashtable();
			// Name and Vendor differ between the stored key and the lookup, yet the lookup finds
			// the entry.
			ht[new SourceDeviceDescription { Id = 4711, Version = "2.3.9.0", Name = "Old name", Vendor = "A" }] = "mapped";
			Assert.Equal("mapped", ht[new SourceDeviceDescription { Id = 4711, Version = "2.3.9.0", Name = "New name" }]);
			Assert.Null(ht[new SourceDeviceDescription { Id = 4711, Version = "2.3.9.1" }]);
			Assert.Null(ht[new SourceDeviceDescription { Id = 4712, Version = "2.3.9.0" }]);
			// a missing version reads as "???", an empty one stays empty
			Assert.Equal(new SourceDeviceDescription { Id = 5 }, new SourceDeviceDescription { Id = 5 });
			Assert.NotEqual(new SourceDeviceDescription { Id = 5 }, new SourceDeviceDescription { Id = 5, Version = "" });
			// Equals(null) returns false rather than throwing.
			Assert.False(new SourceDeviceDescription().Equals(null));
		}

		[Fact]
		public void MappingRowsAreSortedByNameWithTheEmptyRowLast()
		{
			Hashtable htOld = OptionsHelper.DeviceMapping;
			Hashtable ht = new Hashtable();
			ht[new SourceDeviceDescription { Id = 4711, Version = "2.3.9.0" }] = new TargetDeviceDescription();
			ht[new SourceDeviceDescription { Id = 9999, Version = "1.0" }] = new TargetDeviceDescription();
			ht[new SourceDeviceDescription { Id = 4712, Version = "2.3.9.0" }] = new TargetDeviceDescription { TypeId = 4102, DeviceId = "1000 0002", Version = "3.5.4.0" };
			OptionsHelper.DeviceMapping = ht;
			try
			{
				// Rows are sorted by source text. The unknown id 9999 shows as "(not installed)"
				// with vendor "???" and comes first, a target without a device prints as empty,
				// and the empty row " -> " stays last.
				MappingModel model = new MappingModel();
				List<string> rows = new List<string>();
				for (int i = 0; i < model.Sentinel.ChildCount; i++)
				{
					MappingNode node = (MappingNode)model.Sentinel.GetChild(i);
					rows.Add(node.Source.ToString() + " -> " + node.Target.ToString());
				}
				Assert.Equal(new[]
				{
					"(not installed), 1.0, ??? -> ",
					"Demo Motion 2.3, 2.3.9.0, Demo Automation -> Demo Motion PLC, Demo Automation, 3.5.4.0",
					"Demo PLC 2.3, 2.3.9.0, Demo Automation -> ",
					" -> "
				}, rows);
			}
			finally
			{
				OptionsHelper.DeviceMapping = htOld;
			}
		}

		[Fact]
		public void TargetDeviceDialogStaysOpenOnOkWithoutASelection()
		{
			// The timer ticks on the UI thread inside the modal loop of ShowDialog. The first tick
			// checks the radio button and clicks OK; the second records whether the dialog is
			// still visible and closes it.
			using (TargetDeviceDialog dlg = new TargetDeviceDialog())
			using (Timer timer = new Timer { Interval = 200 })
			{
				// "no device" first enables OK; checking "Select a device" by keyboard leaves it enabled
				dlg.Initialize(new TargetDeviceDescription());
				bool bOpen = false;
				int nTicks = 0;
				timer.Tick += delegate
				{
					if (++nTicks == 1)
					{
						((RadioButton)dlg.Controls.Find("_selectRadioButton", true)[0]).Checked = true;
						((Button)dlg.Controls.Find("_btnOK", true)[0]).PerformClick();
					}
					else
					{
						timer.Stop();
						// Visible is read before Close, so bOpen records whether OK left the
						// dialog open.
						bOpen = dlg.Visible;
						dlg.Close();
					}
				};
				timer.Start();
				dlg.ShowDialog();
				Assert.True(bOpen);
			}
		}
	}
}
