/*
 * Builds the drive-details panel for the dashboard's selected device and pushes it into the page
 * as HTML. showMain loads an HTML template from a resource and calls getDriveSummary to fill the
 * summary placeholders from the device's identify struct and a WMI partition query. When the
 * options view is expanded it also calls getDriveIdentifyTable, which decodes the raw identify
 * buffer into rows through the addSummaryRow and addSummaryGroup helpers. Those helpers share a
 * row counter and a StringBuilder that getDriveIdentifyTable resets on each call. The constants at
 * the end give byte offsets, bit positions, masks and row labels for that decoding, and init must
 * run before any rendering because every path goes through the stored dashboard.
 */
using System;
using System.Text;

namespace DorsaLia
{
	/// <summary>
	/// One instance keeps render state between calls: whether a render has happened yet, the
	/// current expand state, and the builder and counter used while the identify table is
	/// assembled.
	/// </summary>
	public class CDriveDetails
	{
		/// <summary>
		/// Assigned by init and dereferenced on every render path, including the exception handler
		/// in is4kAligned, so it must be set before showMain or getDriveTipSummary is called.
		/// </summary>
		Dashboard m_dashboard;

		/// <summary>
		/// Resource name handed to the code helper's ReadResource on every showMain call, so each
		/// render starts again from the unfilled template.
		/// </summary>
		private const String m_resource_html = "drive_details.html";
		/// <summary>
		/// Template for one identify row: STYLE_NAME takes the even or odd row class, and the three
		/// cells take the word index, the bit range plus label, and the decoded value, in columns
		/// 70, 320 and 260 wide.
		/// </summary>
		private const String HTML_SUMMARY_ITEM = "<tr class='<STYLE_NAME/>' height='25'><td class=\"tdValue\"  width='70'><SUMMARY_ITEM_WORD/></td> <td class=\"tdValue\" width='320'><SUMMARY_ITEM_NAME/></td><td class=\"tdValue\" width='260'><SUMMARY_ITEM_VALUE/></td></tr>";
		/// <summary>
		/// Template for a section header row; its single cell spans all three columns, 750 wide, so
		/// it lines up with item rows built from HTML_SUMMARY_ITEM.
		/// </summary>
		private const String HTML_SUMMARY_GROUP = "<tr><td colspan=\"3\" class=\"tableField\" width = '750'><SUMMARY_ITEM_NAME/></td></tr>";

		/// <summary>
		/// These four arrays are indexed by a single extracted bit, 0 or 1, so a clear bit always
		/// picks the first entry and a set bit the second; for example, a set DMA bit in word 49
		/// gives sv_supported[1], "Supported".
		/// </summary>
		readonly static string[] sv_supported = {"Not Supported", "Supported"};
		readonly static string[] sv_enabled = { "Disabled", "Enabled" };
		readonly static string[] sv_boolean = { "False", "True" };		
		/// <summary>
		/// Used for plain yes/no answers such as LBA support and whether IORDY can be disabled,
		/// where "Supported" would read oddly.
		/// </summary>
		readonly static string[] sv_yes_no_message = { "No", "Yes" };

		/// <summary>
		/// Stores the owning dashboard; nothing else is prepared here, so template, device list and
		/// helpers are all fetched on each render.
		/// </summary>
		public void init(Dashboard mainForm)
		{			
            m_dashboard = mainForm;
		}		

		/// <summary>
		/// WQL prefix for the partition query; is4kAligned appends the number directly, so an index
		/// of 2 gives a query ending in "DiskIndex=2".
		/// </summary>
		String m_query = "SELECT StartingOffset FROM Win32_DiskPartition WHERE DiskIndex=";
		/// <summary>
		/// Cleared only after a render actually reaches the page; if showMain finds no valid
		/// selected device, the flag stays true and the next call still forces the collapsed view.
		/// </summary>
		bool m_first = true;

		/// <summary>
		/// The first call always renders with the option table collapsed, whatever is passed,
		/// because m_showOption is forced to false; later calls follow showOption.
		/// </summary>
		public void showMain(bool showOption)
		{
			if (m_first)
			{
				m_showOption = false;
			}
			else 
			{
				m_showOption = showOption;
			}

			// Placeholders are filled with string.Replace, which replaces every occurrence of a
			// tag and leaves the string unchanged when a tag is absent, so a template lacking a
			// tag does not fail.
			String strFile = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);

			// Both bounds are checked because m_selected_device may be negative or past the end of
			// the list; when the check fails nothing is sent to the page. getDriveSummary indexes
			// the list again without checking and relies on this guard.
			if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_selected_device < m_dashboard.m_device_list.Count)
			{
				NativeMethods.IdentifyDataInfoStruct id_info = m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo;
				// The summary is filled first in both branches, so the model, serial, LBA and
				// alignment cells appear whether or not the options table is expanded.
				strFile = getDriveSummary(strFile, id_info);
				// The two branches differ only in the toggle link text, its arrow icon and which
				// window.external handler the link calls. Only the expanded branch fills the
				// IDENTIFY_* tags; the collapsed branch leaves them in the template untouched.
				if (m_showOption)
				{
					strFile = strFile.Replace("<OPTIONS/>", m_dashboard.getText("drive_hide_options"));
					strFile = strFile.Replace("<ICON/>", "triangle_up_blue.png");
					// The link is a javascript: URL that calls a method on the hosting page's
					// window.external object, so the host must expose NavDriveDetailsHideOption
					// for the toggle to work.
					strFile = strFile.Replace("<OPTIONS_LINK/>", "javascript:window.external.NavDriveDetailsHideOption();");

					// Header row for the identify table, using the same three widths, 70, 320 and
					// 260, as HTML_SUMMARY_ITEM so the columns line up with the rows that follow.
					StringBuilder optionBuilder = new StringBuilder();
					optionBuilder.Append( "<tr height='25'>");
					optionBuilder.Append("<td class='tableField' width='70'>").Append(m_dashboard.getText("drive_Word")).Append("</td>");
					optionBuilder.Append("<td class='tableField' width='320'>").Append(m_dashboard.getText("drive_Name")).Append("</td>");
					optionBuilder.Append("<td class='tableField' width='260'>").Append(m_dashboard.getText("drive_Value")).Append("</td>");
					optionBuilder.Append("</tr>");
					strFile = strFile.Replace("<IDENTIFY_FIELDS/>", optionBuilder.ToString());

                    // The CSS class for the scrolling identify area depends on whether
                    // getActiveIsv returns a value above zero; any zero or negative result selects
                    // identifyScroll2.
                    if (m_dashboard.getPartnersInstance().getActiveIsv() > 0)
					{
						strFile = strFile.Replace("<IDENTIFY_CLASS/>", "identifyScroll");
					}
					else
					{
						strFile = strFile.Replace("<IDENTIFY_CLASS/>", "identifyScroll2");
					}
					
					// Runs last in the expanded branch because it consumes the IDENTIFY_VALUES tag
					// and rebuilds the shared row builder from scratch.
					strFile = getDriveIdentifyTable(strFile, id_info);
				}
				else
				{
					strFile = strFile.Replace("<OPTIONS/>", m_dashboard.getText("drive_show_options"));
					strFile = strFile.Replace("<ICON/>", "triangle_down_blue.png");
					strFile = strFile.Replace("<OPTIONS_LINK/>", "javascript:window.external.NavDriveDetailsShowOption();");
				}
				// The whole filled template replaces the inner content of the element named
				// ToolsSubPanel in one call.
				m_dashboard.getJavascriptInstance().PutInnerJS("ToolsSubPanel", strFile);
				// Set only after the panel has been pushed, so later calls honour the showOption
				// argument.
				m_first = false;
			}
		}

		/// <summary>
		/// Fills the summary placeholders for the selected device. Most values come straight from
		/// the identify struct; SATA revision and link speed come from the dashboard, and the 4K
		/// alignment cell needs either the RAID flags or a WMI query. The caller must already have
		/// checked that m_selected_device is in range.
		/// </summary>
		private String getDriveSummary(String strTmp, NativeMethods.IdentifyDataInfoStruct idinfo)
		{
            // The heading uses the model name after the code helper's ChangeProductName, while
            // MODEL_STRING further down shows the raw Model_Name, so the two cells can differ.
            String modelName = m_dashboard.getCodeHelperInstance().ChangeProductName(idinfo.Model_Name);
			strTmp = strTmp.Replace("<MODEL_NAME/>", modelName);

			strTmp = strTmp.Replace("<DRIVE_SUMMARY/>", m_dashboard.getText("drive_summary"));

			strTmp = strTmp.Replace("<MODEL_NAME_TITLE/>", m_dashboard.getText("drive_model_name"));

			strTmp = strTmp.Replace("<SERIAL_TITLE/>", m_dashboard.getText("drive_serial_number"));
			strTmp = strTmp.Replace("<SERIAL/>", idinfo.Serial_Num);

			strTmp = strTmp.Replace("<MODEL_STRING_TITLE/>", m_dashboard.getText("drive_model_string"));
            strTmp = strTmp.Replace("<MODEL_STRING/>", idinfo.Model_Name);

			strTmp = strTmp.Replace("<MAXIMUM_LBA_TITLE/>", m_dashboard.getText("drive_maximum_lba"));
            // Num_Lba is printed as a plain decimal number with no grouping or hex form.
            strTmp = strTmp.Replace("<MAXIMUM_LBA/>", Convert.ToString(idinfo.Num_Lba));

			strTmp = strTmp.Replace("<SATA_REVISION_TITLE/>", m_dashboard.getText("drive_sata_revision"));
			strTmp = strTmp.Replace("<SATA_REVISION/>", m_dashboard.GetSataRevisionString());

			strTmp = strTmp.Replace("<WWN_TITLE/>", m_dashboard.getText("drive_worldwide_name"));
			strTmp = strTmp.Replace("<WWN/>", idinfo.WWN);

			// Link speed comes from the dashboard rather than from the identify buffer, so this
			// cell can differ from the negotiated-speed row in the identify table.
			double lnkSpeed = m_dashboard.GetSataLinkSpeed();
            
			strTmp = strTmp.Replace("<SATA_LINK_SPEED_TITLE/>", m_dashboard.getText("drive_sata_link_speed"));
            // The "#,0.0" format keeps one decimal place, so 6 becomes "6.0 Gb/s" and 1.5 becomes
            // "1.5 Gb/s"; values of 1000 or more would get a group separator.
            strTmp = strTmp.Replace("<SATA_LINK_SPEED/>", lnkSpeed.ToString("#,0.0") + " Gb/s");

			strTmp = strTmp.Replace("<ALIGNMENT_4K_TITLE/>", m_dashboard.getText("drive_4k_alignment"));
			
			// For a hardware or software RAID device the alignment cell gets a fixed
			// not-applicable text and no partition query is run.
			if (m_dashboard.m_device_list[m_dashboard.m_selected_device].isHWRaid
				|| m_dashboard.m_device_list[m_dashboard.m_selected_device].isSWRaid)
			{
			   strTmp = strTmp.Replace("<ALIGNMENT_4K/>", m_dashboard.getText("drive_4k_na_raid"));
			}
			else
			{
				// Passed by reference so is4kAligned can report how many partitions it examined as
				// well as the alignment result.
				int numOfPartitions = 0;
				// The device's dl.portId is the number placed after DiskIndex= in the WMI query.
				bool is4K = is4kAligned(m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.portId, ref numOfPartitions);
				// A zero count covers a disk with no partitions and also a query that threw before
				// reaching any partition; both show the no-partitions text. A true result with a
				// zero count is therefore never shown as "yes".
				if (numOfPartitions > 0)
				{
					if (is4K) 
					{
						strTmp = strTmp.Replace("<ALIGNMENT_4K/>", m_dashboard.getText("text_yes"));
					}
					else
					{
						strTmp = strTmp.Replace("<ALIGNMENT_4K/>", m_dashboard.getText("text_no"));
					}
				}
				else 
				{
					strTmp = strTmp.Replace("<ALIGNMENT_4K/>", m_dashboard.getText("drive_4k_na_no_partitions"));
				}
			}

			return strTmp;
		}

		/// <summary>
		/// Fills the serial, model string, maximum LBA and WWN placeholders of a template supplied
		/// by the caller, using the same text keys as getDriveSummary. It reads no dashboard device
		/// state and touches no shared fields, so it can be used for a tooltip independently of
		/// showMain.
		/// </summary>
		public String getDriveTipSummary(String strTmp, NativeMethods.IdentifyDataInfoStruct idinfo)
		{
			strTmp = strTmp.Replace("<SERIAL_TITLE/>", m_dashboard.getText("drive_serial_number"));
			strTmp = strTmp.Replace("<SERIAL/>", idinfo.Serial_Num);

			strTmp = strTmp.Replace("<MODEL_STRING_TITLE/>", m_dashboard.getText("drive_model_string"));
			strTmp = strTmp.Replace("<MODEL_STRING/>", idinfo.Model_Name);

			strTmp = strTmp.Replace("<MAXIMUM_LBA_TITLE/>", m_dashboard.getText("drive_maximum_lba"));
			strTmp = strTmp.Replace("<MAXIMUM_LBA/>", Convert.ToString(idinfo.Num_Lba));

			strTmp = strTmp.Replace("<WWN_TITLE/>", m_dashboard.getText("drive_worldwide_name"));
			strTmp = strTmp.Replace("<WWN/>", idinfo.WWN);
			
			return strTmp;
		}

		/// <summary>
		/// Count of item rows added in the current table; its parity picks the row style, and group
		/// header rows do not advance it.
		/// </summary>
		private int m_identify_count = 0;
		/// <summary>
		/// Created anew by getDriveIdentifyTable; the addSummaryRow and addSummaryGroup helpers
		/// append to it, so they may only run after that method has created it.
		/// </summary>
		StringBuilder identifyInfo;

        /// <summary>
        /// Core row builder; the other overloads pass -1 for the parts they omit. A negative
        /// indexStart leaves the word column empty, and a negative bitUp drops the "Bit" prefix
        /// from the label. For example, (49, -1, 8, -1, "DMA Supported", "Supported") gives the
        /// word cell "49" and the name cell "Bit 8 - DMA Supported".
        /// </summary>
        private void addSummaryRow(int indexStart, int indexEnd, int bitUp, int bitDown, String title, String value)
		{
			String strIndex, strName;
			// The word cell shows a range when indexEnd is not negative, for example "100-103" for
			// the 48-bit sector count; a negative indexEnd shows the single index.
			if (indexStart >= 0)
			{
 
				if (indexEnd >= 0)
				{
					strIndex = String.Format("{0}-{1}", indexStart, indexEnd);
				}
				else
				{
					strIndex = String.Format("{0}", indexStart);
				}
			}
			else
			{
				strIndex = "";
			}

            strName = HTML_SUMMARY_ITEM;

			// Rows alternate evenRow and oddRow starting with evenRow, because the counter is
			// zeroed at the start of each table.
			if ((m_identify_count & 1) == 0)
			{
				strName = strName.Replace("<STYLE_NAME/>", "evenRow");
			}
			else
			{
				strName = strName.Replace("<STYLE_NAME/>", "oddRow");
			}
						
			strName = strName.Replace("<SUMMARY_ITEM_WORD/>", strIndex);

			// bitDown only counts when bitUp is set: (160, -1, 11, 0, ...) gives "Bit 11:0 -
			// Maximum Current", while a negative bitUp ignores bitDown and shows the title alone.
			if (bitUp >= 0)
			{
				if (bitDown >= 0)
				{
					strIndex = String.Format("Bit {0}:{1} - {2}", bitUp, bitDown, title);
				}
				else
				{
					strIndex = String.Format("Bit {0} - {1}", bitUp, title);
				}
				strName = strName.Replace("<SUMMARY_ITEM_NAME/>", strIndex);
			}
			else
			{
				strName = strName.Replace("<SUMMARY_ITEM_NAME/>", title);
			}

			// The value goes in last and raw, so any HTML in a decoded string would be inserted
			// into the page as markup.
			strName = strName.Replace("<SUMMARY_ITEM_VALUE/>", value);

			identifyInfo.Append( strName );

			// Incremented after the row is appended, so the first row of each table is styled
			// evenRow.
			m_identify_count++;
		}

		/// <summary>
		/// Row with a single word index and no bit range, e.g. "80" with the major version label.
		/// </summary>
		private void addSummaryRow(int indexStart, String title, String value)
		{
			addSummaryRow(indexStart, -1, -1, -1, title, value);
		}

        /// <summary>
        /// Row spanning a range of words, e.g. words 60-61 for the 28-bit sector count.
        /// </summary>
        private void addSummaryRow(int indexStart, int indexEnd, String title, String value)
		{
			addSummaryRow(indexStart, indexEnd, -1, -1,  title, value);
		}

		/// <summary>
		/// Row with neither a word index nor a bit range, used for the derived "active mode" rows.
		/// </summary>
		private void addSummaryRow(String title, String value)
		{
			addSummaryRow(-1, -1, -1, -1, title, value);
		}

		/// <summary>
		/// Appends a section header without touching the row counter, so striping continues across
		/// groups rather than restarting in each one.
		/// </summary>
		private void addSummaryGroup(String title) {
			String strGroup = HTML_SUMMARY_GROUP;

			strGroup = strGroup.Replace("<SUMMARY_ITEM_NAME/>", title);
			identifyInfo.Append( strGroup );	
		}

		// ---------------------------------------------------------------
		// Identify Information table
		//
		// ---------------------------------------------------------------
		private String getDriveIdentifyTable(String strTmp, NativeMethods.IdentifyDataInfoStruct idinfo)
		{
			// Resetting the counter and replacing the builder at the start keeps rows from an
			// earlier render from carrying over into this table.
			m_identify_count = 0;
			// Offsets below are byte positions in this buffer, twice the ATA word number shown in
			// each row; BitConverter reads words in host byte order, and a single buffer[] read
			// takes the low byte of a word. The furthest read is two bytes at offset 470, so the
			// buffer must hold at least 472 bytes.
			byte[] buffer = idinfo.IdentifyBuf;
			identifyInfo = new StringBuilder();

			// Cylinders, heads and sectors are printed for every device without any validity
			// check, so a device that leaves these words zero shows 0.
			addSummaryRow(1, WORD1, Convert.ToString(BitConverter.ToUInt16(buffer, NUM_OF_CYLINDERS)));
			addSummaryRow(3, WORD3, Convert.ToString(BitConverter.ToUInt16(buffer, NUM_OF_HEADS)));
			addSummaryRow(6, WORD6, Convert.ToString(BitConverter.ToUInt16(buffer, NUM_OF_SECTORS)));

			String strVersion, strValue, strSataRevision, strLinkSpeed;
			ushort bitValue;
			uint dwordValue;
			ulong qwordValue;
			int ataVersion;
			// Word 80 is tested from its highest named bit down, so the newest standard marked
			// wins; a value with bits 6 and 8 set gives "ATA8-ACS" and ataVersion 8. The number
			// decides later which groups are shown: 6 and above, and 7 and above.
			ushort wordValue = BitConverter.ToUInt16(buffer, MAJOR_VERSION_NUMBER);

			if ((wordValue & (1 << ACS3_BIT)) != 0)
			{
				strVersion = "ATA-ACS3";
				ataVersion = 10;
			}
			else if ((wordValue & (1 << ACS2_BIT)) != 0)
			{
				strVersion = "ATA-ACS2";
				ataVersion = 9;
			}
			else if ((wordValue & (1 << ATA8_BIT)) != 0)
			{
				strVersion = "ATA8-ACS";
				ataVersion = 8;
			}
			else if ((wordValue & (1 << ATA7_BIT)) != 0)
			{
				strVersion = "ATA/ATAPI-7";
				ataVersion = 7;
			}
			else if ((wordValue & (1 << ATA6_BIT)) != 0)
			{
				strVersion = "ATA/ATAPI-6";
				ataVersion = 6;
			}
			else if ((wordValue & (1 << ATA5_BIT)) != 0)
			{
				strVersion = "ATA/ATAPI-5";
				ataVersion = 5;
			}
			else
			{
				// For older drives each later test overwrites the previous one, so the highest of
				// bits 1 to 4 wins; with bits 1 through 4 all set the result is "ATA-4". No bit
				// set gives "ATA-0" and an ataVersion of 0.
				ataVersion = 0;
				if ((wordValue & (1 << ATA1_BIT)) != 0)
				{
					ataVersion = 1;
				}
				if ((wordValue & (1 << ATA2_BIT)) != 0)
				{
					ataVersion = 2;
				}
				if ((wordValue & (1 << ATA3_BIT)) != 0)
				{
					ataVersion = 3;
				}
				if ((wordValue & (1 << ATA4_BIT)) != 0)
				{
					ataVersion = 4;
				}
				strVersion = String.Format("ATA-{0}", ataVersion);
			}
			addSummaryRow(80, WORD80, strVersion);

			// A zero word 222 skips the row entirely. Otherwise the top four bits give the
			// transport type: 0 is parallel, 1 is serial, and anything else is shown as Reserved.
			wordValue = BitConverter.ToUInt16(buffer, TRANSPORT_MAJOR_VERSION_NUMBER);
			if (wordValue != 0)
			{
				// Mask 0xF000 keeps bits 15-12 and the shift moves them down, so a word of 0x1020
				// gives type 1 with only the Rev 3.0 bit set, shown as "Serial (SATA) : Rev 3.0".
				int transportType = (wordValue & TRANSPORT_TYPE_MASK) >> 12;
				if (transportType == 0)
				{
					strValue = VALUE_PATA;
					if ((wordValue & (1 << ATA8_APT_OR_AST_BIT)) != 0)
					{
						strValue += " ATA8-APT,";
					}
					if ((wordValue & (1 << ATA7_OR_SATA1_BIT)) != 0)
					{
						strValue += " ATA/ATAPI-7,";
					}
					// Each flag text ends with a comma, so removing the last character drops the
					// final comma; with no flag set it drops the trailing colon of VALUE_PATA
					// instead, leaving "Parallel (PATA) ".
					strValue = strValue.Remove(strValue.Length - 1, 1);
				}
				else if (transportType == 1)
				{
					strValue = VALUE_SATA;
					if ((wordValue & (1 << ATA8_APT_OR_AST_BIT)) != 0)
					{
						strValue += " ATA8-AST,";
					}
					if ((wordValue & (1 << ATA7_OR_SATA1_BIT)) != 0)
					{
						strValue += " 1.0a,";
					}
					if ((wordValue & (1 << SATAII_EXTENSIONS_BIT)) != 0)
					{
						strValue += " II:Ext,";
					}
					if ((wordValue & (1 << SATA_REV25_BIT)) != 0)
					{
						strValue += " Rev 2.5,";
					}
					if ((wordValue & (1 << SATA_REV26_BIT)) != 0)
					{
						strValue += " Rev 2.6,";
					}
					if ((wordValue & (1 << SATA_REV30_BIT)) != 0)
					{
						strValue += " Rev 3.0,";
					}
					// Same trimming as the parallel case: the last comma goes, or the colon of
					// VALUE_SATA when no revision bit is set.
					strValue = strValue.Remove(strValue.Length - 1, 1);
				}
				else
				{
					strValue = VALUE_RESERVED;
				}
				addSummaryRow(222, WORD222, strValue);
			}

			// Only two minor-version codes have names; any other non-zero code shows as Unknown,
			// and zero adds no row.
			wordValue = BitConverter.ToUInt16(buffer, TRANSPORT_MINOR_VERSION_NUMBER);
			if (wordValue != 0)
			{
				if (wordValue == 0x21)
				{
					strValue = "ATA8-AST T13 D1697 Version 0b";
				}
				else if (wordValue == 0x51)
				{
					strValue = "ATA-AST T13 D1697 Version 1";
				}
				else
				{
					strValue = VALUE_UNKNOWN;
				}
				addSummaryRow(223, WORD223, strValue);
			}

			// Shifting word 49 down by the LBA bit and masking with 1 leaves 0 or 1, which indexes
			// straight into sv_yes_no_message.
			bitValue = (ushort)((BitConverter.ToUInt16(buffer, CAPABILITIES_1) >> LBA_SUPPORTED_BIT) & 1);
			strValue = sv_yes_no_message[bitValue];
			addSummaryRow(49, WORD49, strValue);

			// The 48-bit sector count is shown only when word 83 bit 10 is set; it is read as one
			// 64-bit little-endian value covering words 100-103 and shown as decimal plus hex,
			// e.g. "1000215216 (0x3b9e12b0)".
			if ((BitConverter.ToUInt16(buffer, COMMAND_SETS_SUPPORTED) & (1 << ADDR_48_BIT_SUPPORTED_BIT)) != 0)
			{
				qwordValue = BitConverter.ToUInt64(buffer, MAXIMUM_USER_LBA_48BIT_MODE);
				strValue = String.Format("{0} (0x{1:x})", qwordValue, qwordValue);
				addSummaryRow(100, 103, WORD100_103, strValue);
			}

			// The 28-bit count in words 60-61 is always shown, read as one 32-bit value.
			dwordValue = BitConverter.ToUInt32(buffer, MAXIMUM_USER_LBA_28BIT_MODE);
			strValue = String.Format("{0} (0x{1:x})", dwordValue, dwordValue);
			addSummaryRow(60, 61, WORD60_61, strValue);

			// Words 54-58 are shown only when bit 0 of word 53 marks the current geometry as
			// valid; reading buffer[FIELDS_VALID] takes the low byte of that word.
			if ((buffer[FIELDS_VALID] & (1 << CURRENT_VALUES_BIT)) != 0)
			{
				wordValue = BitConverter.ToUInt16(buffer, NUM_OF_CURRENT_CYLINDERS);
				strValue = String.Format("{0} (0x{1:x})", wordValue, wordValue);
				addSummaryRow(54, -1, WORD54, strValue);

				wordValue = BitConverter.ToUInt16(buffer, NUM_OF_CURRENT_HEADS);
				strValue = String.Format("{0} (0x{1:x})", wordValue, wordValue);
				addSummaryRow(55, -1, WORD55, strValue);

				wordValue = BitConverter.ToUInt16(buffer, NUM_OF_CURRENT_SECTORS);
				strValue = String.Format("{0} (0x{1:x})", wordValue, wordValue);
				addSummaryRow(56, -1, WORD56, strValue);

				dwordValue = BitConverter.ToUInt32(buffer, CURRENT_CAPACITY);
				strValue = String.Format("{0} (0x{1:x})", dwordValue, dwordValue);
				addSummaryRow(57, 58, WORD57_58, strValue);
			}

			// Bit 2 of word 53 marks word 88 as valid; without it the table shows a single "None"
			// row for the Ultra-DMA modes.
			if ((BitConverter.ToUInt16(buffer, FIELDS_VALID) & (1 << ULTRA_DMA_TIMING_BIT)) != 0)
			{
				wordValue = BitConverter.ToUInt16(buffer, ULTRA_DMA_MODES);
				// The high byte of word 88 holds the selected mode as a single bit. The loop
				// counts shifts until that byte equals 1, so 0x04 gives mode 2. With no bit set
				// the loop stops at its cap of 64, and the active-mode row is left out because 64
				// is above 6.
				bitValue = (ushort)(wordValue >> 8);
				int activeUdmaMode = 0;
				while (bitValue != 1 && activeUdmaMode < 64)
				{
					bitValue >>= 1;
					activeUdmaMode++;
				}

				// The supported list is built from the low seven bits; for example, a low byte of
				// 0x7F gives "0,1,2,3,4,5,6" once the trailing comma is removed. A zero word 88
				// gives an empty value.
				strValue = "";
				if (wordValue != 0)
				{
					if ((wordValue & (1 << UDMA_MODE_0_BIT)) != 0)
					{
						strValue += "0,";
					}
					if ((wordValue & (1 << UDMA_MODE_1_BIT)) != 0)
					{
						strValue += "1,";
					}
					if ((wordValue & (1 << UDMA_MODE_2_BIT)) != 0)
					{
						strValue += "2,";
					}
					if ((wordValue & (1 << UDMA_MODE_3_BIT)) != 0)
					{
						strValue += "3,";
					}
					if ((wordValue & (1 << UDMA_MODE_4_BIT)) != 0)
					{
						strValue += "4,";
					}
					if ((wordValue & (1 << UDMA_MODE_5_BIT)) != 0)
					{
						strValue += "5,";
					}
					if ((wordValue & (1 << UDMA_MODE_6_BIT)) != 0)
					{
						strValue += "6,";
					}
					// Only bits 7 and up set leaves no mode listed and nothing to remove.
					if (strValue.Length > 0)
					{
						strValue = strValue.Remove(strValue.Length - 1, 1);
					}
				}
				addSummaryRow(88, WORD88, strValue);

				// Modes above 6, including the capped 64 from an empty high byte, produce no
				// active-mode row.
				if (activeUdmaMode <= 6)
				{
					strValue = Convert.ToString(activeUdmaMode);
					addSummaryRow(UDMA_ACTIVE, strValue);
				}
			}
			else
			{
				// Shown instead of the mode rows, labelled as bit 2 of word 53, when that word
				// does not mark word 88 valid.
				addSummaryRow(53, -1, 2, -1, WORD53, VALUE_NONE);
			}

			// Word 49 bit 8 reports DMA support and is shown whatever word 63 contains.
			bitValue = (ushort)((BitConverter.ToUInt16(buffer, CAPABILITIES_1) >> DMA_SUPPORTED_BIT) & 1);
			strValue = sv_supported[bitValue];
			addSummaryRow(49, -1, 8, -1, WORD49_8, strValue);

			// The low three bits of word 63 list multiword DMA modes 0-2; since at least one is
			// set inside this branch, the built list always ends with a comma to remove.
			if ((buffer[MULTIWORD_DMA] & DMA_MODE_SUPPORTED_MASK) != 0)
			{
				wordValue = buffer[MULTIWORD_DMA];
				strValue = "";
				if ((wordValue & (1 << DMA_MODE_0_SUPPORTED_BIT)) != 0)
				{
					strValue += "0,";
				}
				if ((wordValue & (1 << DMA_MODE_1_SUPPORTED_BIT)) != 0)
				{
					strValue += "1,";
				}
				if ((wordValue & (1 << DMA_MODE_2_SUPPORTED_BIT)) != 0)
				{
					strValue += "2,";
				}
				strValue = strValue.Remove(strValue.Length - 1, 1);
				addSummaryRow(63, WORD63, strValue);

				// The high byte of word 63 marks the selected mode as a single bit; the loop
				// counts shifts as in the Ultra-DMA case, capped at 8, so 0x02 gives mode 1.
				bitValue = (ushort)(BitConverter.ToUInt16(buffer, MULTIWORD_DMA) >> 8);
				int activeDmaMode = 0;
				while (bitValue != 1 && activeDmaMode < 8)
				{
					bitValue >>= 1;
					activeDmaMode++;
				}

				// A count of 0-2 names the selected standard mode; a larger count, including the
				// cap of 8 from an empty high byte, moves on to the CF advanced field.
				if (activeDmaMode <= 2)
				{
					strValue = Convert.ToString(activeDmaMode);
				}
				else
				{
					// If neither selected value matches, no multiword DMA mode is active.
					strValue = VALUE_NONE;
					// Mask 0x0E00 keeps bits 11-9 of word 163 and the shift of 9 brings them down,
					// so a word of 0x0400 gives 2 and the text "4".
					wordValue = (ushort)((BitConverter.ToUInt16(buffer, CF_ADVANCED_IDE) & ADV_CURRENT_DMA_MODE_MASK) >> 9);
					if (wordValue == DMA_MODE_3_SELECTED_VALUE)
					{
						strValue = "3";
					}
					else if (wordValue == DMA_MODE_4_SELECTED_VALUE)
					{
						strValue = "4";
					}
				}
				addSummaryRow(DMA_ACTIVE, strValue);
			}
			else
			{
				// With none of the low three bits of word 63 set, one "None" row labelled bit 7 of
				// word 63 replaces the list and active-mode rows.
				addSummaryRow(63, -1, 7, -1, WORD63, VALUE_NONE);
			}

			// Bit 1 of word 53 gates everything from here to the end of the table, including every
			// feature group; when it is clear the table stops after the DMA rows.
			if ((buffer[FIELDS_VALID] & (1 << ADDITIONAL_TIMING_BIT)) != 0)
			{
				// Only the low byte of words 65 and 66 is read, so a 120 ns cycle stored as 0x0078
				// prints as "120".
				strValue = Convert.ToString(buffer[MIN_MULTIWORD_DMA_TIMING]);
				addSummaryRow(65, WORD65, strValue);

				strValue = Convert.ToString(buffer[MANU_MULTIWORD_DMA_TIMING]);
				addSummaryRow(66, WORD66, strValue);

				// Word 64's low byte carries PIO 3 and 4 in bits 0 and 1; when neither is set the
				// cell reads "Not Supported" and the CF field is not consulted.
				if ((buffer[ADVANCED_PIO] & ((1 << PIO_MODE_3_SUPPORTED_BIT) | (1 << PIO_MODE_4_SUPPORTED_BIT))) == 0)
				{
					strValue = sv_supported[0];
				}
				else
				{
					strValue = "";
					if ((buffer[ADVANCED_PIO] & (1 << PIO_MODE_3_SUPPORTED_BIT)) != 0)
					{
						strValue += "3,";
					}
					if ((buffer[ADVANCED_PIO] & (1 << PIO_MODE_4_SUPPORTED_BIT)) != 0)
					{
						strValue += "4,";
					}
					// The low three bits of word 163 can add PIO 5, or 5 and 6; a value of 2
					// appends "5,6,". At least one of modes 3 or 4 was set to reach this branch,
					// so there is always a trailing comma to remove.
					wordValue = (ushort)(BitConverter.ToUInt16(buffer, CF_ADVANCED_IDE) & ADV_PIO_MODE_MASK);
					if (wordValue == PIO_MODE_5_VALUE)
					{
						strValue += "5,";
					}
					else if (wordValue == PIO_MODE_6_VALUE)
					{
						strValue += "5,6,";
					}
					strValue = strValue.Remove(strValue.Length - 1, 1);
				}
				addSummaryRow(64, WORD64, strValue);

				// Mask 0x01C0 keeps bits 8-6 of word 163 and the shift of 6 brings them down; only
				// values 1 and 2 produce a row, so other values show nothing about the active PIO
				// mode.
				wordValue = (ushort)((BitConverter.ToUInt16(buffer, CF_ADVANCED_IDE) & ADV_CURRENT_PIO_MODE_MASK) >> 6);
				if (wordValue == PIO_MODE_5_SELECTED_VALUE)
				{
					addSummaryRow(163, -1, 8, 6, WORD163_8_6, "5");
				}
				else if (wordValue == PIO_MODE_6_SELECTED_VALUE)
				{
					addSummaryRow(163, -1, 8, 6, WORD163_8_6, "6");
				}

				// The PIO timing mode is the high byte of word 51; a word of 0x0200 prints "2".
				strValue = Convert.ToString(BitConverter.ToUInt16(buffer, PIO_DATA_TIMING) >> 8);
				addSummaryRow(51, -1, 8, -1, WORD51_8, strValue);

				// Words 67 and 68 are printed as raw unsigned values with no unit conversion; the
				// labels carry the nanosecond unit.
				strValue = Convert.ToString(BitConverter.ToUInt16(buffer, MIN_PIO_WITHOUT_IORDY));
				addSummaryRow(67, WORD67, strValue);

				strValue = Convert.ToString(BitConverter.ToUInt16(buffer, MIN_PIO_WITH_IORDY));
				addSummaryRow(68, WORD68, strValue);

				bitValue = (ushort)((BitConverter.ToUInt16(buffer, CAPABILITIES_1) >> IORDY_DISABLEABLE_BIT) & 1);
				strValue = sv_yes_no_message[bitValue];
				addSummaryRow(49, -1, 10, -1, WORD49_10, strValue);

				bitValue = (ushort)((BitConverter.ToUInt16(buffer, CAPABILITIES_1) >> IORDY_SUPPORTED_BIT) & 1);
				strValue = sv_supported[bitValue];
				addSummaryRow(49, -1, 11, -1, WORD49_11, strValue);

				// Only the low byte of word 22 is printed, as decimal plus hex.
				strValue = String.Format("{0} (0x{1:x})", buffer[ECC_BYTES], buffer[ECC_BYTES]);
				addSummaryRow(22, WORD22, strValue);

				// A non-zero low byte of word 47 gives both a Supported row and a maximum-sectors
				// row; for example, 0x10 shows "16 (0x10)". A zero low byte gives only a Not
				// Supported row.
				if ((buffer[RW_MULTIPLE_COMMANDS] & RW_MULTIPLE_VALUE_MASK) != 0)
				{
					strValue = sv_supported[1];
					addSummaryRow(47, WORD47, strValue);
					int maxSectors = buffer[RW_MULTIPLE_COMMANDS] & RW_MULTIPLE_VALUE_MASK;
					strValue = String.Format("{0} (0x{1:x})", maxSectors, maxSectors);
					addSummaryRow(47, -1, 3, 0, WORD47_3_0, strValue);
				}
				else
				{
					strValue = sv_supported[0];
					addSummaryRow(47, WORD47, strValue);
				}

				// Word 59 bit 8 marks its low byte as a valid current multiple setting; without it
				// no current-sectors row is added.
				if ((BitConverter.ToUInt16(buffer, CURRENT_MULTIPLE_VALUES) & (1 << MULTIPLE_SETTING_VALID_BIT)) != 0)
				{
					int currentSectors = buffer[CURRENT_MULTIPLE_VALUES] & CURRENT_MULTIPLE_SETTING_MASK;
					strValue = String.Format("{0} (0x{1:x})", currentSectors, currentSectors);
					addSummaryRow(59, -1, 7, 0, WORD59, strValue);
				}

				bitValue = (ushort)((BitConverter.ToUInt16(buffer, TRUSTED_FEATURE_SET) >> TFS_SUPPORTED_BIT) & 1);
				strValue = sv_supported[bitValue];
				addSummaryRow(48, -1, 0, -1, WORD48_0, strValue);

				bitValue = (ushort)((BitConverter.ToUInt16(buffer, CAPABILITIES_1) >> STANDBY_TIMER_VALUES_SUPPORTED_BIT) & 1);
				strValue = sv_supported[bitValue];
				addSummaryRow(49, -1, 13, -1, WORD49_13, strValue);

				// The Additional Supported group from word 69 appears only when word 80 reported
				// ATA/ATAPI-6 or later.
				if (ataVersion >= 6)
				{
					addSummaryGroup(GROUP_ADDSUPPORT);
					ushort additional = BitConverter.ToUInt16(buffer, ADDITIONAL_SUPPORTED);

					bitValue = (ushort)((additional >> CFAST_SPEC_SUPPORTED_BIT) & 1);
					addSummaryRow(69, -1, 15, -1, WORD69_15, sv_supported[bitValue]);

					bitValue = (ushort)((additional >> DCO_DMA_SUPPORTED_BIT) & 1);
					addSummaryRow(69, -1, 12, -1, WORD69_12, sv_supported[bitValue]);

					bitValue = (ushort)((additional >> READ_BUFFER_DMA_SUPPORTED_BIT) & 1);
					addSummaryRow(69, -1, 11, -1, WORD69_11, sv_supported[bitValue]);

					bitValue = (ushort)((additional >> WRITE_BUFFER_DMA_SUPPORTED_BIT) & 1);
					addSummaryRow(69, -1, 10, -1, WORD69_10, sv_supported[bitValue]);

					bitValue = (ushort)((additional >> SET_MAX_DMA_SUPPORTED_BIT) & 1);
					addSummaryRow(69, -1, 9, -1, WORD69_9, sv_supported[bitValue]);

					bitValue = (ushort)((additional >> DL_MICROCODE_DMA_SUPPORTED_BIT) & 1);
					addSummaryRow(69, -1, 8, -1, WORD69_8, sv_supported[bitValue]);

					bitValue = (ushort)((additional >> EDRIVE_SUPPORTED_BIT) & 1);
					addSummaryRow(69, -1, 7, -1, WORD69_7, sv_supported[bitValue]);

					// This bit is inverted before lookup: a clear bit shows "Supported" and a set
					// bit shows "Not Supported" beside the word 69 bit 6 label.
					bitValue = (ushort)((additional >> OPTIONAL_ATA_28BIT_SUPPORTED_BIT) & 1);
					if (bitValue == 0)
					{
						bitValue = 1;
					}
					else
					{
						bitValue = 0;
					}
					addSummaryRow(69, -1, 6, -1, WORD69_6, sv_supported[bitValue]);
				}

				// Words 82 and 83 are listed under this group for every device that reaches this
				// point, with no ATA version or validity check.
				addSummaryGroup(GROUP_COMMANDSETSUPPORT);
				// Word 82 is read once and each row extracts one bit; rows run from bit 14 down to
				// bit 0, skipping the bits with no constant here.
				ushort commandSet = BitConverter.ToUInt16(buffer, COMMAND_SET_SUPPORTED);

				bitValue = (ushort)((commandSet >> NOP_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 14, -1, WORD82_14, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> READ_BUFFER_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 13, -1, WORD82_13, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> WRITE_BUFFER_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 12, -1, WORD82_12, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> HPA_FEATURE_SET_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 10, -1, WORD82_10, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> DEVICE_RESET_COMMAND_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 9, -1, WORD82_9, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> SERVICE_INT_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 8, -1, WORD82_8, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> RELEASE_INT_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 7, -1, WORD82_7, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> READ_LOOK_AHEAD_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 6, -1, WORD82_6, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> WRITE_CACHE_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 5, -1, WORD82_5, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> POWER_MANAGEMENT_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 3, -1, WORD82_3, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> REMOVABLE_MEDIA_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 2, -1, WORD82_2, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> SECURITY_MODE_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 1, -1, WORD82_1, sv_supported[bitValue]);

				bitValue = (ushort)((commandSet >> SMART_FEATURE_SUPPORTED_BIT) & 1);
				addSummaryRow(82, -1, 0, -1, WORD82_0, sv_supported[bitValue]);

				// Word 83 rows run upward from bit 0 to bit 13, continuing the same group; bit 10
				// here is the same flag that gated the 48-bit sector count row.
				ushort commandSets = BitConverter.ToUInt16(buffer, COMMAND_SETS_SUPPORTED);

				bitValue = (ushort)((commandSets >> DOWNLOAD_MICROCODE_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 0, -1, WORD83_0, sv_supported[bitValue]);

				bitValue = (ushort)((commandSets >> TCQ_FEATURE_SET_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 1, -1, WORD83_1, sv_supported[bitValue]);

				bitValue = (ushort)((commandSets >> CFA_FEATURE_SET_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 2, -1, WORD83_2, sv_supported[bitValue]);

				bitValue = (ushort)((commandSets >> APM_FEATURE_SET_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 3, -1, WORD83_3, sv_supported[bitValue]);

				bitValue = (ushort)((commandSets >> PUIS_FEATURE_SET_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 5, -1, WORD83_5, sv_supported[bitValue]);

				bitValue = (ushort)((commandSets >> SET_MAX_SECURITY_EXT_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 8, -1, WORD83_8, sv_supported[bitValue]);

				bitValue = (ushort)((commandSets >> AAM_FEATURE_SET_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 9, -1, WORD83_9, sv_supported[bitValue]);

				bitValue = (ushort)((commandSets >> ADDR_48_BIT_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 10, -1, WORD83_10, sv_supported[bitValue]);

				bitValue = (ushort)((commandSets >> DCO_FEATURE_SET_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 11, -1, WORD83_11, sv_supported[bitValue]);

				bitValue = (ushort)((commandSets >> FLUSH_CACHE_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 12, -1, WORD83_12, sv_supported[bitValue]);

				bitValue = (ushort)((commandSets >> FLUSH_CACHE_EXT_SUPPORTED_BIT) & 1);
				addSummaryRow(83, -1, 13, -1, WORD83_13, sv_supported[bitValue]);

				ushort featureSupported = BitConverter.ToUInt16(buffer, COMMAND_SET_FEATURE_SUPPORTED);
				// The extension group from word 84 needs ATA/ATAPI-6 or later and bits 15:14 of
				// word 84 equal to 01, the pattern the ATA standard uses to mark such a word as
				// valid; 0x4000 masked with 0xC000 passes, 0xC000 does not.
				if (ataVersion >= 6 && (featureSupported & 0xC000) == 0x4000)
				{
					addSummaryGroup(GROUP_FEATUREEXTSUPPORT);

					bitValue = (ushort)((featureSupported >> WWN_SUPPORTED_BIT) & 1);
					addSummaryRow(84, -1, 8, -1, WORD84_8, sv_supported[bitValue]);

					bitValue = (ushort)((featureSupported >> FUA_EXT_SUPPORTED_BIT) & 1);
					addSummaryRow(84, -1, 6, -1, WORD84_6, sv_supported[bitValue]);

					bitValue = (ushort)((featureSupported >> GPL_FEATURE_SET_SUPPORTED_BIT) & 1);
					addSummaryRow(84, -1, 5, -1, WORD84_5, sv_supported[bitValue]);

					bitValue = (ushort)((featureSupported >> MEDIA_CARD_PASS_THRU_SUPPORTED_BIT) & 1);
					addSummaryRow(84, -1, 3, -1, WORD84_3, sv_supported[bitValue]);

					bitValue = (ushort)((featureSupported >> MEDIA_SERIAL_NUMBER_SUPPORTED_BIT) & 1);
					addSummaryRow(84, -1, 2, -1, WORD84_2, sv_supported[bitValue]);

					bitValue = (ushort)((featureSupported >> SMART_SELF_TEST_SUPPORTED_BIT) & 1);
					addSummaryRow(84, -1, 1, -1, WORD84_1, sv_supported[bitValue]);

					bitValue = (ushort)((featureSupported >> SMART_ERROR_LOGGING_SUPPORTED_BIT) & 1);
					addSummaryRow(84, -1, 0, -1, WORD84_0, sv_supported[bitValue]);
				}

				// Words 85 and 86 are shown only when word 87 carries the same 01 pattern in bits
				// 15:14; word 87 itself is used only for this test.
				if ((BitConverter.ToUInt16(buffer, COMMAND_SET_FEATURE_DEFAULT) & 0xC000) == 0x4000)
				{
					addSummaryGroup(GROUP_COMMANDSETENABLED);
					ushort enabled1 = BitConverter.ToUInt16(buffer, SET_FEATURE_ENABLED1);

					bitValue = (ushort)((enabled1 >> NOP_SUPPORTED1_BIT) & 1);
					addSummaryRow(85, -1, 14, -1, WORD85_14, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> READ_BUFFER_SUPPORTED1_BIT) & 1);
					addSummaryRow(85, -1, 13, -1, WORD85_13, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> WRITE_BUFFER_SUPPORTED1_BIT) & 1);
					addSummaryRow(85, -1, 12, -1, WORD85_12, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> HPA_FEATURE_SET_SUPPORTED1_BIT) & 1);
					addSummaryRow(85, -1, 10, -1, WORD85_10, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> DEVICE_RESET_COMMAND_SUPPORTED1_BIT) & 1);
					addSummaryRow(85, -1, 9, -1, WORD85_9, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> SERVICE_INT_ENABLED1_BIT) & 1);
					addSummaryRow(85, -1, 8, -1, WORD85_8, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> RELEASE_INT_ENABLED1_BIT) & 1);
					addSummaryRow(85, -1, 7, -1, WORD85_7, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> READ_LOOK_AHEAD_ENABLED1_BIT) & 1);
					addSummaryRow(85, -1, 6, -1, WORD85_6, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> WRITE_CACHE_ENABLED1_BIT) & 1);
					addSummaryRow(85, -1, 5, -1, WORD85_5, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> POWER_MANAGEMENT_SUPPORTED1_BIT) & 1);
					addSummaryRow(85, -1, 3, -1, WORD85_3, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> SECURITY_MODE_ENABLED1_BIT) & 1);
					addSummaryRow(85, -1, 1, -1, WORD85_1, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled1 >> SMART_FEATURE_ENABLED1_BIT) & 1);
					addSummaryRow(85, -1, 0, -1, WORD85_0, sv_enabled[bitValue]);

					// Word 86 rows mix the two wordings: sv_supported for feature-set presence
					// bits and sv_enabled for bits that report a current setting, such as APM and
					// AAM.
					addSummaryGroup(GROUP_COMMANDSETSSUPPORT);
					ushort enabled2 = BitConverter.ToUInt16(buffer, SET_FEATURE_ENABLED2);

					bitValue = (ushort)((enabled2 >> DOWNLOAD_MICROCODE_SUPPORTED2_BIT) & 1);
					addSummaryRow(86, -1, 0, -1, WORD86_0, sv_supported[bitValue]);

					bitValue = (ushort)((enabled2 >> CFA_FEATURE_SET_SUPPORTED2_BIT) & 1);
					addSummaryRow(86, -1, 2, -1, WORD86_2, sv_supported[bitValue]);

					bitValue = (ushort)((enabled2 >> APM_FEATURE_SET_ENABLED2_BIT) & 1);
					addSummaryRow(86, -1, 3, -1, WORD86_3, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled2 >> PUIS_FEATURE_SET_ENABLED2_BIT) & 1);
					addSummaryRow(86, -1, 5, -1, WORD86_5, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled2 >> SET_MAX_SECURITY_EXT_ENABLED2_BIT) & 1);
					addSummaryRow(86, -1, 8, -1, WORD86_8, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled2 >> AAM_FEATURE_SET_ENABLED2_BIT) & 1);
					addSummaryRow(86, -1, 9, -1, WORD86_9, sv_enabled[bitValue]);

					bitValue = (ushort)((enabled2 >> ADDR_48_BIT_SUPPORTED2_BIT) & 1);
					addSummaryRow(86, -1, 10, -1, WORD86_10, sv_supported[bitValue]);

					bitValue = (ushort)((enabled2 >> DCO_FEATURE_SET_SUPPORTED2_BIT) & 1);
					addSummaryRow(86, -1, 11, -1, WORD86_11, sv_supported[bitValue]);

					bitValue = (ushort)((enabled2 >> FLUSH_CACHE_SUPPORTED2_BIT) & 1);
					addSummaryRow(86, -1, 12, -1, WORD86_12, sv_supported[bitValue]);

					bitValue = (ushort)((enabled2 >> FLUSH_CACHE_EXT_SUPPORTED2_BIT) & 1);
					addSummaryRow(86, -1, 13, -1, WORD86_13, sv_supported[bitValue]);
				}

				// Specific configuration, form factor, WWN, TRIM and all SATA groups appear only
				// for drives that reported ATA/ATAPI-7 or later in word 80.
				if (ataVersion >= 7)
				{
					wordValue = BitConverter.ToUInt16(buffer, SPECIFIC_CONFIGURATION);
					// Only these four listed values of word 2 produce a row, printed as four
					// lowercase hex digits followed by the fixed note; any other value adds
					// nothing.
					if (wordValue == 0x37C8 || wordValue == 0x738C || wordValue == 0x8C73 || wordValue == 0xC837)
					{
						strValue = String.Format("{0:x4}, Required/ID incomplete", wordValue);
						addSummaryRow(2, WORD2, strValue);
					}

					// Only the low four bits of word 168 are kept; values 0-5 get a name, and
					// anything else shows just the hex digits, e.g. 3 gives "0003, 2.5" Form
					// Factor".
					wordValue = (ushort)(buffer[DEVICE_NOMINAL_FORM_FACTOR] & FORM_FACTOR_MASK);
					if (wordValue == NO_FORM_FACTOR_VALUE)
					{
						strValue = String.Format("{0:x4}, Not Reported", wordValue);
					}
					else if (wordValue == FORM_FACTOR_525_VALUE)
					{
						strValue = String.Format("{0:x4}, 5.25\" Form Factor", wordValue);
					}
					else if (wordValue == FORM_FACTOR_35_VALUE)
					{
						strValue = String.Format("{0:x4}, 3.5\" Form Factor", wordValue);
					}
					else if (wordValue == FORM_FACTOR_25_VALUE)
					{
						strValue = String.Format("{0:x4}, 2.5\" Form Factor", wordValue);
					}
					else if (wordValue == FORM_FACTOR_18_VALUE)
					{
						strValue = String.Format("{0:x4}, 1.8\" Form Factor", wordValue);
					}
					else if (wordValue == FORM_FACTOR_LESS18_VALUE)
					{
						strValue = String.Format("{0:x4}, <1.8\" Form Factor", wordValue);
					}
					else
					{
						strValue = String.Format("{0:x4}", wordValue);
					}
					addSummaryRow(168, WORD168, strValue);

					// The WWN rows need word 84 bit 8. The naming authority is the top four bits
					// of word 108; the OUI joins the low 12 bits of word 108 with the high 12 bits
					// of word 109; the ID is the low nibble of word 109 followed by words 110 and
					// 111.
					if ((BitConverter.ToUInt16(buffer, COMMAND_SET_FEATURE_SUPPORTED) & (1 << WWN_SUPPORTED_BIT)) != 0)
					{
						ushort wwnWord1 = BitConverter.ToUInt16(buffer, WWN1);
						ushort wwnWord2 = BitConverter.ToUInt16(buffer, WWN2);

						strValue = String.Format("0x{0:X}", (wwnWord1 & WWN1_NA_MASK) >> 12);
						addSummaryRow(108, -1, 15, 12, WORD108_15_12, strValue);

						// Worked example: words 108 and 109 of 0x5123 and 0x4567 give 0x123
						// shifted to 0x123000, OR 0x456, so the OUI is 0x123456 and the naming
						// authority 0x5.
						uint ouiHigh = (uint)(wwnWord1 & WWN1_OUI_MASK) << 12;
						uint ouiLow = (uint)(wwnWord2 & WWN2_OUI_MASK) >> 4;
						dwordValue = ouiHigh | ouiLow;
						strValue = String.Format("0x{0:X}", dwordValue);
						addSummaryRow(108, 109, -1, -1, WORD109, strValue);

						// The low nibble of word 109 is printed with no padding and words 110 and
						// 111 with exactly four hex digits each, so 0x7, 0x0012 and 0xABCD give
						// "0x70012ABCD".
						strValue = String.Format("0x{0:X}{1:X4}{2:X4}", wwnWord2 & WWN2_ID_MASK, BitConverter.ToUInt16(buffer, WWN3), BitConverter.ToUInt16(buffer, WWN4));
						addSummaryRow(109, 111, -1, -1, WORD111, strValue);
					}

					// The TRIM header is added for every ATA-7 or later drive; its rows then say
					// whether word 169 bit 0 is set.
					addSummaryGroup("TRIM");
					if ((BitConverter.ToUInt16(buffer, DATA_SET_MANAGEMENT_SUPPORTED) & (1 << TRIM_BIT_SUPPORTED_BIT)) != 0)
					{
						addSummaryRow(169, -1, 0, -1, WORD169_0, sv_supported[1]);

						// Word 69 is read again here because the Additional Supported group above
						// is gated by the ATA-6 check rather than by TRIM.
						ushort additional = BitConverter.ToUInt16(buffer, ADDITIONAL_SUPPORTED);
						bitValue = (ushort)((additional >> DETERMINISTIC_READ_SUPPORTED_BIT) & 1);
						addSummaryRow(69, -1, 14, -1, WORD69_14, sv_supported[bitValue]);

						// The read-zeros-after-TRIM row is shown only when deterministic
						// behaviour, bit 14 of word 69, is also set.
						if ((additional & (1 << DETERMINISTIC_READ_SUPPORTED_BIT)) != 0)
						{
							bitValue = (ushort)((additional >> READ_0_AFTER_TRIM_SUPPORTED_BIT) & 1);
							addSummaryRow(69, -1, 5, -1, WORD69_5, sv_supported[bitValue]);
						}

						// Word 105 is printed as a raw decimal count.
						strValue = Convert.ToString(BitConverter.ToUInt16(buffer, DATA_SET_CMND_MAX_SC));
						addSummaryRow(105, WORD105, strValue);
					}
					else
					{
						addSummaryRow(169, -1, 0, -1, WORD169_0, sv_supported[0]);
					}

					ushort sataCapabilities = BitConverter.ToUInt16(buffer, SATA_CAPABILITIES);
					// A zero word 76 skips all three SATA groups, which is how non-SATA devices
					// end up without them.
					if (sataCapabilities != 0)
					{
						addSummaryGroup(GROUP_SATA_SPECIFIC);

						strSataRevision = "";
						// The highest generation bit wins, so bits 1-3 all set give "6.0Gbps";
						// with none of them set the revision row is still added with an empty
						// value.
						if ((sataCapabilities & (1 << GEN3_SUPPORTED_BIT)) != 0)
						{
							strSataRevision = "6.0Gbps";
						}
						else if ((sataCapabilities & (1 << GEN2_SUPPORTED_BIT)) != 0)
						{
							strSataRevision = "3.0Gbps";
						}
						else if ((sataCapabilities & (1 << GEN1_SUPPORTED_BIT)) != 0)
						{
							strSataRevision = "1.5Gbps";
						}
						addSummaryRow(76, -1, 3, 1, WORD76_3_1, strSataRevision);

						// Word 77 is shifted right once and masked with 7, so its bits 3:1 give
						// the negotiated speed. 1 and 2 have their own text; any other non-zero
						// value, including 4 to 7, is shown as "6.0Gbps", and zero adds no row.
						wordValue = (ushort)(BitConverter.ToUInt16(buffer, SATA_ADDITIONAL_CAPABILITIES) >> 1);
						int negotiatedSpeed = wordValue & SATA_NEGOTIATED_SPEED_MASK;
						if (negotiatedSpeed != 0)
						{
							if (negotiatedSpeed == SATA_1_SPEED_NEGOTIATED_VALUE)
							{
								strLinkSpeed = "1.5Gbps";
							}
							else if (negotiatedSpeed == SATA_2_SPEED_NEGOTIATED_VALUE)
							{
								strLinkSpeed = "3.0Gbps";
							}
							else
							{
								strLinkSpeed = "6.0Gbps";
							}
							addSummaryRow(77, WORD77, strLinkSpeed);
						}

						// The NCQ flag is kept because the SATA feature and enabled groups below
						// also hide their NCQ-only rows when it is clear.
						bool ncqSupported = (sataCapabilities & (1 << NCQ_SUPPORTED_BIT)) != 0;
						if (ncqSupported)
						{
							addSummaryRow(76, -1, 8, -1, WORD76_8, sv_supported[1]);

							// Queue depth is the low five bits of word 75 plus one, so a raw 31
							// shows 32.
							strValue = Convert.ToString((BitConverter.ToUInt16(buffer, QUEUE_DEPTH) & QUEUE_DEPTH_MASK) + 1);
							addSummaryRow(75, -1, 4, 0, WORD75, strValue);

							bitValue = (ushort)((sataCapabilities >> UNLOAD_DURING_NCQ_SUPPORTED_BIT) & 1);
							addSummaryRow(76, -1, 11, -1, WORD76_11, sv_supported[bitValue]);

							bitValue = (ushort)((sataCapabilities >> NCQ_PRIORITY_INFO_SUPPORTED_BIT) & 1);
							addSummaryRow(76, -1, 12, -1, WORD76_12, sv_supported[bitValue]);

							bitValue = (ushort)((sataCapabilities >> NCQ_STREAMING_SUPPORTED_BIT) & 1);
							addSummaryRow(76, -1, 4, -1, WORD76_4, sv_supported[bitValue]);

							bitValue = (ushort)((sataCapabilities >> NCQ_QUEUE_MNGT_CMND_SUPPORTED_BIT) & 1);
							addSummaryRow(76, -1, 5, -1, WORD76_5, sv_supported[bitValue]);
						}
						else
						{
							addSummaryRow(76, -1, 8, -1, WORD76_8, sv_supported[0]);
						}

						bitValue = (ushort)((sataCapabilities >> HIPM_SUPPORTED_BIT) & 1);
						addSummaryRow(76, -1, 9, -1, WORD76_9, sv_supported[bitValue]);

						bitValue = (ushort)((sataCapabilities >> PHY_EVENT_COUNTERS_SUPPORTED_BIT) & 1);
						addSummaryRow(76, -1, 10, -1, WORD76_10, sv_supported[bitValue]);

						bitValue = (ushort)((sataCapabilities >> HOST_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT) & 1);
						addSummaryRow(76, -1, 13, -1, WORD76_13, sv_supported[bitValue]);

						bitValue = (ushort)((sataCapabilities >> DEVICE_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT) & 1);
						addSummaryRow(76, -1, 14, -1, WORD76_14, sv_supported[bitValue]);

						bitValue = (ushort)((sataCapabilities >> RDLOG_DMAEXT_EQUIV_RDLOG_EXT_SUPPORTED_BIT) & 1);
						addSummaryRow(76, -1, 15, -1, WORD76_15, sv_supported[bitValue]);

						// Word 78 bits 1, 2 and 4 are listed only with NCQ support; bits 3, 6 and
						// 8 are listed for every SATA device.
						addSummaryGroup(GROUP_SATA_FEATURES);
						ushort sataSupported = BitConverter.ToUInt16(buffer, SATA_FEATURES_SUPPORTED);
						if (ncqSupported)
						{
							bitValue = (ushort)((sataSupported >> NON_0_BUFFER_OFFSETS_SUPPORTED_BIT) & 1);
							addSummaryRow(78, -1, 1, -1, WORD78_1, sv_supported[bitValue]);

							bitValue = (ushort)((sataSupported >> DMA_SETUP_AUTO_SUPPORTED_BIT) & 1);
							addSummaryRow(78, -1, 2, -1, WORD78_2, sv_supported[bitValue]);

							bitValue = (ushort)((sataSupported >> IN_ORDER_DATA_SUPPORTED_BIT) & 1);
							addSummaryRow(78, -1, 4, -1, WORD78_4, sv_supported[bitValue]);
						}

						bitValue = (ushort)((sataSupported >> DIPM_SUPPORTED_BIT) & 1);
						addSummaryRow(78, -1, 3, -1, WORD78_3, sv_supported[bitValue]);

						bitValue = (ushort)((sataSupported >> SSP_SUPPORTED_BIT) & 1);
						addSummaryRow(78, -1, 6, -1, WORD78_6, sv_supported[bitValue]);

						bitValue = (ushort)((sataSupported >> PHYSLP_SUPPORTED_BIT) & 1);
						addSummaryRow(78, -1, 8, -1, WORD78_8, sv_supported[bitValue]);

						// Word 79 is decoded with the same bit numbers as word 78, reusing the
						// word 78 labels, with Enabled/Disabled wording; bit 7 has no supported
						// counterpart above.
						addSummaryGroup(GROUP_SATA_FEATURESENABLED);
						ushort sataEnabled = BitConverter.ToUInt16(buffer, SATA_FEATURES_ENABLED);
						if (ncqSupported)
						{
							bitValue = (ushort)((sataEnabled >> NON_0_BUFFER_OFFSETS_ENABLED_BIT) & 1);
							addSummaryRow(79, -1, 1, -1, WORD78_1, sv_enabled[bitValue]);

							bitValue = (ushort)((sataEnabled >> DMA_SETUP_AUTO_ENABLED_BIT) & 1);
							addSummaryRow(79, -1, 2, -1, WORD78_2, sv_enabled[bitValue]);

							bitValue = (ushort)((sataEnabled >> IN_ORDER_DATA_ENABLED_BIT) & 1);
							addSummaryRow(79, -1, 4, -1, WORD78_4, sv_enabled[bitValue]);
						}

						bitValue = (ushort)((sataEnabled >> DIPM_ENABLED_BIT) & 1);
						addSummaryRow(79, -1, 3, -1, WORD78_3, sv_enabled[bitValue]);

						bitValue = (ushort)((sataEnabled >> SSP_ENABLED_BIT) & 1);
						addSummaryRow(79, -1, 6, -1, WORD78_6, sv_enabled[bitValue]);

						bitValue = (ushort)((sataEnabled >> DEVICE_AUTO_PARTIAL_SLUMBER_ENABLED_BIT) & 1);
						addSummaryRow(79, -1, 7, -1, WORD79_7, sv_enabled[bitValue]);

						bitValue = (ushort)((sataEnabled >> PHYSLP_ENABLED_BIT) & 1);
						addSummaryRow(79, -1, 8, -1, WORD78_8, sv_enabled[bitValue]);
					}
				}

				// The low byte of word 91 is the level; the high byte is reserved.
				strValue = Convert.ToString(buffer[CURRENT_APM_LEVEL_VALUE]);
				// Printed in decimal with the bit range 7:0, so a level of 0xFE reads "254".
				addSummaryRow(91, -1, 7, 0, WORD91_7_0, strValue);

				// The revision code is printed in uppercase hex with an "h" suffix, e.g. 0xFFFE
				// gives "FFFEh".
				strValue = String.Format("{0:X}h", BitConverter.ToUInt16(buffer, MASTER_PASSWORD_REVISION_CODE));
				addSummaryRow(92, WORD92, strValue);

				ushort security = BitConverter.ToUInt16(buffer, SECURITY_STATUS);
				// When word 128 bit 0 is clear only a single Not Supported row is shown and the
				// erase-time words 89 and 90 are skipped.
				if ((security & (1 << SECURITY_SUPPORTED_BIT)) != 0)
				{
					addSummaryRow(128, -1, 0, -1, WORD128_0, sv_supported[1]);

					bitValue = (ushort)((security >> SECURITY_ENABLED_BIT) & 1);
					addSummaryRow(128, -1, 1, -1, WORD128_1, sv_boolean[bitValue]);

					bitValue = (ushort)((security >> SECURITY_LOCKED_BIT) & 1);
					addSummaryRow(128, -1, 2, -1, WORD128_2, sv_boolean[bitValue]);

					bitValue = (ushort)((security >> SECURITY_FROZEN_BIT) & 1);
					addSummaryRow(128, -1, 3, -1, WORD128_3, sv_boolean[bitValue]);

					bitValue = (ushort)((security >> SECURITY_COUNT_EXPIRED_BIT) & 1);
					addSummaryRow(128, -1, 4, -1, WORD128_4, sv_boolean[bitValue]);

					bitValue = (ushort)((security >> ENHANCED_SECURITY_ERASE_SUPPORTED_BIT) & 1);
					addSummaryRow(128, -1, 5, -1, WORD128_5, sv_supported[bitValue]);

					// Bit 8 of word 128 picks the level: set shows Maximum, clear shows High.
					if ((security & (1 << MASTER_PASSWORD_CAPABILITY_BIT)) != 0)
					{
						strValue = VALUE_MAXIMUM;
					}
					else
					{
						strValue = VALUE_HIGH;
					}
					addSummaryRow(128, -1, 8, -1, WORD128_8, strValue);

					// Word 89 counts units of two minutes: 0 is Not Defined, 255 is shown as more
					// than 508 minutes, and any other value is doubled, so 30 shows "60 minutes".
					wordValue = BitConverter.ToUInt16(buffer, SECURITY_ERASE_TIME_TO_UA);
					if (wordValue == 0)
					{
						strValue = VALUE_NOTDEFINED;
					}
					else if (wordValue == 255)
					{
						strValue = ">508 minutes";
					}
					else
					{
						// Doubling in a ushort cannot overflow for the values that reach here,
						// since 0 and 255 are handled above and the word holds at most 65535.
						wordValue *= 2;
						strValue = String.Format("{0} minutes", wordValue);
					}
					addSummaryRow(89, WORD89, strValue);

					// Word 90 uses the same encoding as word 89, two-minute units with 0 and 255
					// as special values.
					wordValue = BitConverter.ToUInt16(buffer, ENHANCED_SECURITY_ERASE_TIME);
					if (wordValue == 0)
					{
						strValue = VALUE_NOTDEFINED;
					}
					else if (wordValue == 255)
					{
						strValue = ">508 minutes";
					}
					else
					{
						wordValue *= 2;
						strValue = String.Format("{0} minutes", wordValue);
					}
					addSummaryRow(90, WORD90, strValue);
				}
				else
				{
					addSummaryRow(128, -1, 0, -1, WORD128_0, sv_supported[0]);
				}

				// Word 59 is read again here; bit 8 gives the status row, and the sanitize bits
				// 12-15 are examined only when that bit is set.
				ushort sanitize = BitConverter.ToUInt16(buffer, CURRENT_MULTIPLE_VALUES);
				if ((sanitize & (1 << MULTIPLE_SETTING_VALID_BIT)) != 0)
				{
					addSummaryRow(59, -1, 8, -1, WORD59_8, VALUE_VALID);
					// The three method rows, bits 13-15, appear only when bit 12 reports the
					// sanitize feature set, and use True/False wording.
					if ((sanitize & (1 << SANITIZE_FEATURE_SET_SUPPORTED_BIT)) != 0)
					{
						addSummaryRow(59, -1, 12, -1, WORD59_12, sv_supported[1]);

						bitValue = (ushort)((sanitize >> CRYPTO_SCRAMBLE_EXT_SUPPORTED_BIT) & 1);
						addSummaryRow(59, -1, 13, -1, WORD59_13, sv_boolean[bitValue]);

						bitValue = (ushort)((sanitize >> OVERWRITE_EXT_SUPPORTED_BIT) & 1);
						addSummaryRow(59, -1, 14, -1, WORD59_14, sv_boolean[bitValue]);

						bitValue = (ushort)((sanitize >> BLOCK_ERASE_EXT_SUPPORTED_BIT) & 1);
						addSummaryRow(59, -1, 15, -1, WORD59_15, sv_boolean[bitValue]);
					}
					else
					{
						addSummaryRow(59, -1, 12, -1, WORD59_12, sv_supported[0]);
					}
				}
				else
				{
					addSummaryRow(59, -1, 8, -1, WORD59_8, VALUE_NOTVALID);
				}

				ushort cfaPower = BitConverter.ToUInt16(buffer, CFA_POWER_MODE);
				// Word 160 is decoded only when bit 15 is set. Bit 13 then decides whether the
				// current and enable rows appear; the low 12 bits give the current in mA, so
				// 0x00FA shows "250mA".
				if ((cfaPower & (1 << CFA_POWER_MODE_SUPPORTED_BIT)) != 0)
				{
					addSummaryRow(160, -1, 15, -1, WORD160_15, VALUE_VALID);
					if ((cfaPower & (1 << CFA_POWER_MODE_1_CMNDS_BIT)) != 0)
					{
						addSummaryRow(160, -1, 13, -1, WORD160_13, sv_supported[1]);

						wordValue = (ushort)(cfaPower & MAX_CURRENT_MASK);
						strValue = String.Format("{0}mA", wordValue);
						addSummaryRow(160, -1, 11, 0, WORD160_11, strValue);

						// A clear bit 12 of word 160 reads as Enabled and a set one as Disabled;
						// these rows are labelled bit 12 but reuse the word 160 bit 13 text.
						if ((cfaPower & (1 << CFA_POWER_MODE_1_DISABLED_BIT)) == 0)
						{
							addSummaryRow(160, -1, 12, -1, WORD160_13, sv_enabled[1]);
						}
						else
						{
							addSummaryRow(160, -1, 12, -1, WORD160_13, sv_enabled[0]);
						}
					}
					else
					{
						addSummaryRow(160, -1, 13, -1, WORD160_13, sv_supported[0]);
					}
				}
				else
				{
					addSummaryRow(160, -1, 15, -1, WORD160_15, VALUE_NOTVALID);
				}

				ushort sectorSize = BitConverter.ToUInt16(buffer, SECTOR_SIZE_INFO);
				// Word 106 is decoded only when bit 14 is set; otherwise no sector-size rows
				// appear at all.
				if ((sectorSize & (1 << PHYSICAL_SECTOR_WORD_VALID)) != 0)
				{
					if ((sectorSize & (1 << MULTIPLE_LOG_PER_PHY_SECTORS)) != 0)
					{
						addSummaryRow(106, -1, 13, -1, WORD106_13, sv_supported[1]);

						// The low nibble is a power of two, so 3 gives 1 << 3 = 8 logical sectors
						// per physical sector.
						wordValue = (ushort)(1 << (sectorSize & SECTORS_PER_PHYSICAL_SECTOR_MASK));
						strValue = Convert.ToString(wordValue);
						addSummaryRow(106, -1, 3, 0, WORD106_3_0, strValue);

						// The offset of the first logical sector inside a physical sector is the
						// low 14 bits of word 209, printed in decimal.
						wordValue = (ushort)(BitConverter.ToUInt16(buffer, LOGICAL_SECTOR_ALIGNMENT) & LOGICAL_SECTOR_OFFSET_MASK);
						strValue = Convert.ToString(wordValue);
						addSummaryRow(209, -1, 13, 0, WORD209, strValue);
					}
					else
					{
						addSummaryRow(106, -1, 13, -1, WORD106_13, sv_supported[0]);
					}
				}

				ushort extSupported = BitConverter.ToUInt16(buffer, EXT_COMMAND_SET_SUPPORTED);
				// Bit 14 of word 119 must be set before its feature bits 1-7 are listed.
				if ((extSupported & (1 << EXT_COMMAND_SET_BIT_14)) != 0)
				{
					addSummaryGroup(GROUP_EXTENDEDCOMMANDS);

					bitValue = (ushort)((extSupported >> WR_RD_VFY_FEATURE_SET_SUPPORTED_BIT) & 1);
					addSummaryRow(119, -1, 1, -1, WORD119_1, sv_supported[bitValue]);

					bitValue = (ushort)((extSupported >> WRITE_UNCORR_EXT_SUPPORTED_BIT) & 1);
					addSummaryRow(119, -1, 2, -1, WORD119_2, sv_supported[bitValue]);

					bitValue = (ushort)((extSupported >> LOG_DMA_EXT_CMNDS_SUPPORTED_BIT) & 1);
					addSummaryRow(119, -1, 3, -1, WORD119_3, sv_supported[bitValue]);

					bitValue = (ushort)((extSupported >> DL_MICROCODE_MODE_3_SUPPORTED_BIT) & 1);
					addSummaryRow(119, -1, 4, -1, WORD119_4, sv_supported[bitValue]);

					bitValue = (ushort)((extSupported >> FFC_FEATURE_SET_SUPPORTED_BIT) & 1);
					addSummaryRow(119, -1, 5, -1, WORD119_5, sv_supported[bitValue]);

					bitValue = (ushort)((extSupported >> EXT_STATUS_REPORTING_SUPPORTED_BIT) & 1);
					addSummaryRow(119, -1, 6, -1, WORD119_6, sv_supported[bitValue]);

					bitValue = (ushort)((extSupported >> EXT_POWER_CONDITIONS_SUPPORTED_BIT) & 1);
					addSummaryRow(119, -1, 7, -1, WORD119_7, sv_supported[bitValue]);
				}

				ushort extEnabled = BitConverter.ToUInt16(buffer, EXT_COMMAND_SET_ENABLED);
				// Word 120 mirrors word 119 and is gated the same way, on its own bit 14; the rows
				// reuse the word 119 labels, with Enabled/Disabled for some bits and Supported
				// wording for others.
				if ((extEnabled & (1 << EXT_COMMAND_SET_BIT_14)) != 0)
				{
					addSummaryGroup(GROUP_EXTENDEDENABLE);

					bitValue = (ushort)((extEnabled >> WR_RD_VFY_FEATURE_SET_ENABLED_BIT) & 1);
					addSummaryRow(120, -1, 1, -1, WORD119_1, sv_enabled[bitValue]);

					bitValue = (ushort)((extEnabled >> WRITE_UNCORR_EXT_SUPPORTED2_BIT) & 1);
					addSummaryRow(120, -1, 2, -1, WORD119_2, sv_supported[bitValue]);

					bitValue = (ushort)((extEnabled >> LOG_DMA_EXT_CMNDS_SUPPORTED2_BIT) & 1);
					addSummaryRow(120, -1, 3, -1, WORD119_3, sv_supported[bitValue]);

					bitValue = (ushort)((extEnabled >> DL_MICROCODE_MODE_3_SUPPORTED2_BIT) & 1);
					addSummaryRow(120, -1, 4, -1, WORD119_4, sv_supported[bitValue]);

					bitValue = (ushort)((extEnabled >> FFC_FEATURE_SET_ENABLED_BIT) & 1);
					addSummaryRow(120, -1, 5, -1, WORD119_5, sv_enabled[bitValue]);

					bitValue = (ushort)((extEnabled >> EXT_STATUS_REPORTING_ENABLED_BIT) & 1);
					addSummaryRow(120, -1, 6, -1, WORD119_6, sv_enabled[bitValue]);

					bitValue = (ushort)((extEnabled >> EXT_POWER_CONDITIONS_ENABLED_BIT) & 1);
					addSummaryRow(120, -1, 7, -1, WORD119_7, sv_enabled[bitValue]);
				}

				// The SCT group title is the word 206 label, and its five rows are added whenever
				// this block is reached, with no validity check on word 206.
				addSummaryGroup(WORD206);
				ushort sct = BitConverter.ToUInt16(buffer, SCT_COMMAND_TRANSPORT);

				bitValue = (ushort)((sct >> SCT_CMND_TRANSPORT_SUPPORTED_BIT) & 1);
				addSummaryRow(206, -1, 0, -1, WORD206_0, sv_enabled[bitValue]);

				bitValue = (ushort)((sct >> SCT_WR_SAME_CMND_SUPPORTED_BIT) & 1);
				addSummaryRow(206, -1, 2, -1, WORD206_2, sv_enabled[bitValue]);

				bitValue = (ushort)((sct >> SCT_ERR_RECOVERY_CMND_SUPPORTED_BIT) & 1);
				addSummaryRow(206, -1, 3, -1, WORD206_3, sv_enabled[bitValue]);

				bitValue = (ushort)((sct >> SCT_FEATURE_CMND_SUPPORTED_BIT) & 1);
				addSummaryRow(206, -1, 4, -1, WORD206_4, sv_enabled[bitValue]);

				bitValue = (ushort)((sct >> SCT_DATA_TBLS_CMND_SUPPORTED_BIT) & 1);
				addSummaryRow(206, -1, 5, -1, WORD206_5, sv_enabled[bitValue]);

				// This test uses word 119 bit 4 without the bit 14 check applied to the word 119
				// group, so the block-count rows for words 234 and 235 can appear even when that
				// group was skipped.
				if ((extSupported & (1 << DL_MICROCODE_MODE_3_SUPPORTED_BIT)) != 0)
				{
					addSummaryGroup(WORD119_4);

					wordValue = BitConverter.ToUInt16(buffer, MINIMUM_NUMBER_OF_BLOCK);
					strValue = String.Format("{0} (0x{1:x})", wordValue, wordValue);
					addSummaryRow(234, WORD234, strValue);

					wordValue = BitConverter.ToUInt16(buffer, MAXIMUM_NUMBER_OF_BLOCK);
					strValue = String.Format("{0} (0x{1:x})", wordValue, wordValue);
					addSummaryRow(235, WORD235, strValue);
				}
			}

			// The whole built table replaces the single IDENTIFY_VALUES tag; a template without
			// that tag gets no rows.
			strTmp = strTmp.Replace("<IDENTIFY_VALUES/>", identifyInfo.ToString());
			return strTmp;
		}

		/// <summary>
		/// Fixed English row labels; the numbers in each name match the word index, and where
		/// present the bit, that the calling code passes to addSummaryRow.
		/// </summary>
		public const String WORD1 = "# of Cylinders";
		public const String WORD2 = "Specific Configuration-Set Features";
		public const String WORD3 = "# of Heads";
		public const String WORD6 = "# of Sectors";
		public const String WORD57_58 = "Current Capacity in Sectors";
		public const String WORD22 = "# of ECC Bytes";
		public const String WORD47 = "Read/Write Multiple Commands";
		public const String WORD47_3_0 = "Maximum Sectors per Block";
		public const String WORD48_0 = "Trusted Computing feature set is supported";

		public const String WORD49 = "LBA Mode Supported";
		public const String WORD49_8 = "DMA Supported";
		public const String WORD49_10 = "IORDY can be disabled";
		public const String WORD49_11 = "IORDY Operation Supported";
		public const String WORD49_13 = "Standby Timer Supported";

		public const String WORD51_8 = "PIO Data Xfer Cycle Timing Mode";
		public const String WORD53 = "Ultra-DMA Modes Supported";
		public const String WORD54 = "Current Cylinders";
		public const String WORD55 = "Current Heads";
		public const String WORD56 = "Current Sectors";

		public const String WORD59 = "Current Sectors per Block";
		public const String WORD59_8 = "Sanitize Status";
		public const String WORD59_12 = "Sanitize Feature Set Supported";
		public const String WORD59_13 = "CRYPTO SCRAMBLE EXT Command";
		public const String WORD59_14 = "OVERWRITE EXT Command";
		public const String WORD59_15 = "BLOCK ERASE EXT Command";

		public const String WORD60_61 = "# of User Addressable Sectors";
		public const String WORD63 = "DMA Mode Supported";
		public const String WORD64 = "Advanced PIO Modes Supported";
		public const String WORD65 = "Minimum DMA Cycle Time (ns)";
		public const String WORD66 = "Recommend DMA Cycle Time (ns)";
		public const String WORD67 = "Min PIO Cycle Time without IORDY (ns)";
		public const String WORD68 = "Min PIO Cycle Time with IORDY (ns)";
		public const String WORD69_5 = "Read 0's after Trim";
		public const String WORD69_6 = "Optional 28-bit Commands Not Supported";
		public const String WORD69_7 = "eDrive Supported";
		public const String WORD69_8 = "Download Microcode DMA Command Supported";
		public const String WORD69_9 = "Set MAX DMA Commands Supported";
		public const String WORD69_10 = "Write Buffer DMA Supported";
		public const String WORD69_11 = "Read Buffer DMA Supported";
		public const String WORD69_12 = "DCO DMA Commands Supported";
		public const String WORD69_14 = "Deterministic Behavior";
		public const String WORD69_15 = "CFast Specification Supported";
		public const String WORD75 = "Queue Depth";
		public const String WORD76_3_1 = "SATA Revision";
		public const String WORD76_4 = "NCQ Streaming Supported";
		public const String WORD76_5 = "NCQ Queue Management Cmnd Supported";
		public const String WORD76_8 = "NCQ Feature Set";
		public const String WORD76_9 = "Host Initiated Pwr Management (HIPM)";
		public const String WORD76_10 = "Phy Event Counters";
		public const String WORD76_11 = "Unload while NCQ cmnds outstanding";
		public const String WORD76_12 = "NCQ Priority Information";
		public const String WORD76_13 = "Host Auto Partial-to-Slumber Transitions";
		public const String WORD76_14 = "Device Auto Partial-to-Slumber Transitions";
		public const String WORD76_15 = "Read Log DMA Ext = Read Log Ext";
		public const String WORD77 = "SATA Negotiated Link Speed";
		public const String WORD78_1 = "Non-Zero Buffer Offsets";
		public const String WORD78_2 = "DMA Setup Auto-activation";
		public const String WORD78_3 = "Device Initiated Pwr Management (DIPM)";
		public const String WORD78_4 = "In-Order Data Delivery";
		public const String WORD78_6 = "Software Settings Preservation (SSP)";
		public const String WORD78_8 = "PHYSLP";
		public const String WORD79_7 = "Automatic Partial to Slumber transitions enabled";
		public const String WORD80 = "Major version number";
		public const String WORD81 = "Minor version number";

		public const String WORD82_0 = "S.M.A.R.T. Feature Set";
		public const String WORD82_1 = "Security Mode Feature Set";
		public const String WORD82_2 = "Removable Media Feature Set";
		public const String WORD82_3 = "Power Management Feature Set";
		public const String WORD82_5 = "Write Cache";
		public const String WORD82_6 = "Look-Ahead";
		public const String WORD82_7 = "Release Interrupt";
		public const String WORD82_8 = "SERVICE Interrupt";
		public const String WORD82_9 = "DEVICE RESET Command";
		public const String WORD82_10 = "Host Protected Area (HPA) Feature Set";
		public const String WORD82_12 = "WRITE BUFFER Command";
		public const String WORD82_13 = "READ BUFFER Command";
		public const String WORD82_14 = "NOP Command";

		public const String WORD83_0 = "DOWNLOAD MICROCODE Command";
		public const String WORD83_1 = "TCQ-Tagged Command Queuing Feature Set";
		public const String WORD83_2 = "CFA Feature Set";
		public const String WORD83_3 = "APM-Advanced Power Management Feature Set";
		public const String WORD83_5 = "PUIS-Powerup in Standby Feature Set";
		public const String WORD83_8 = "SET MAX Security Extension";
		public const String WORD83_9 = "AAM-Automatic Acoustic Management";
		public const String WORD83_10 = "48-bit Feature Set";
		public const String WORD83_11 = "DCO-Device Overlay Feature Set";
		public const String WORD83_12 = "Flush Cache Command";
		public const String WORD83_13 = "Flush Cache Ext Command";

		public const String WORD84_0 = "S.M.A.R.T. Error Logging";
		public const String WORD84_1 = "S.M.A.R.T. Self-Test";
		public const String WORD84_2 = "Media Serial Number";
		public const String WORD84_3 = "Media Card Pass Through Command Set";
		public const String WORD84_5 = "General Purpose Logging Feature Set";
		public const String WORD84_6 = "Write DMA/Multiple FUA Ext";
		public const String WORD84_8 = "64-bit WWN";

		public const String WORD85_0 = "S.M.A.R.T. Feature Set";
		public const String WORD85_1 = "Security Mode Feature Set";
		public const String WORD85_3 = "Power Management Feature Set";
		public const String WORD85_5 = "Write Cache";
		public const String WORD85_6 = "Look-Ahead";
		public const String WORD85_7 = "Release Interrupt";
		public const String WORD85_8 = "SERVICE Interrupt";
		public const String WORD85_9 = "DEVICE RESET Command";
		public const String WORD85_10 = "Host Protected Area (HPA) Feature Set";
		public const String WORD85_12 = "WRITE BUFFER Command";
		public const String WORD85_13 = "READ BUFFER Command";
		public const String WORD85_14 = "NOP Command";

		public const String WORD86_0 = "DOWNLOAD MICROCODE Command";
		public const String WORD86_2 = "CFA Feature Set";
		public const String WORD86_3 = "APM-Advanced Power Management Feature Set";
		public const String WORD86_5 = "PUIS-Powerup in Standby Feature Set";
		public const String WORD86_8 = "SET MAX Security Extension";
		public const String WORD86_9 = "AAM-Automatic Acoustic Management";
		public const String WORD86_10 = "48-bit Feature Set";
		public const String WORD86_11 = "DCO-Device Overlay Feature Set";
		public const String WORD86_12 = "Flush Cache Command";
		public const String WORD86_13 = "Flush Cache Ext Command";

		public const String WORD88 = "Ultra-DMA Mode Supported";
		public const String WORD89 = "Security Erase Time";
		public const String WORD90 = "Enhanced Mode Security Erase Time";
		public const String WORD91_7_0 = "Advanced Power Management Level";
		public const String WORD92 = "Master Password Revision Code";

		public const String WORD100_103 = "# of 48-bit User Addressable Sectors";
		public const String WORD105 = "Max # of 512-byte blocks per DATA SET MANAGEMENT command";
		public const String WORD106_3_0 = "2x logical sectors per physical sector";
		public const String WORD106_13 = "Device has multiple logical sectors per physical sector";
		public const String WORD108_15_12 = "IEEE - Naming Authority";
		public const String WORD109 = "Organization Unique Identifier";
		public const String WORD111 = "36-bit Unique Identifier";

		public const String WORD119_1 = "Write-Read-Verify Feature Set";
		public const String WORD119_2 = "Write Uncorrectable EXT Command";
		public const String WORD119_3 = "Read/Write Log DMA Ext Commands";
		public const String WORD119_4 = "Download Microcode with Mode 3";
		public const String WORD119_5 = "Free-fall Control Feature Set";
		public const String WORD119_6 = "Extended Status Reporting Feature Set";
		public const String WORD119_7 = "Extended Power Condition Feature Set";

		public const String WORD128_0 = "Security Status";
		public const String WORD128_1 = "Security Enabled";
		public const String WORD128_2 = "Security Locked";
		public const String WORD128_3 = "Security Frozen";
		public const String WORD128_4 = "Security Count Expired";
		public const String WORD128_5 = "Enhanced Security Erase Support";
		public const String WORD128_8 = "Security Level";

		public const String WORD160_11 = "Maximum Current";
		public const String WORD160_13 = "Power Level 1 Commands";
		public const String WORD160_15 = "Power Requirement Description";
		public const String WORD163_8_6 = "PIO Mode Active";
		public const String WORD168 = "Device Nominal Form Factor";
		public const String WORD169_0 = "TRIM Command";

		public const String WORD206 = "SCT Command Transport";
		public const String WORD206_0 = "The SCT Command Transport is supported";
		public const String WORD206_2 = "The SCT Write Same command is supported";
		public const String WORD206_3 = "The SCT Error Recovery Control command is supported";
		public const String WORD206_4 = "The SCT Feature Control command is supported";
		public const String WORD206_5 = "The SCT Data Tables command is supported";

		public const String WORD209 = "Logical Sector Offset";

		public const String WORD222 = "Transport Major Version";
		public const String WORD223 = "Transport Minor Version";

		public const String WORD234 = "Minimum number of 512-byte data blocks";
		public const String WORD235 = "Maximum number of 512-byte data blocks";

		// Group information
		public const String GROUP_ADDSUPPORT = "Additional Supported";
		/// <summary>
		/// Section header titles passed to addSummaryGroup; the SCT and microcode sections use
		/// WORD206 and WORD119_4 as their titles instead.
		/// </summary>
		public const String GROUP_COMMANDSETSUPPORT = "Command Set Supported";
		public const String GROUP_FEATUREEXTSUPPORT = "Command Set/Feature Supported Extension";
		public const String GROUP_COMMANDSETENABLED =	"Command Set/Feature Enabled";
		public const String GROUP_COMMANDSETSSUPPORT = "Command Sets Supported";
		public const String GROUP_SATA_SPECIFIC = "SATA-Specific";
		public const String GROUP_SATA_FEATURES = "SATA Features Supported";
		public const String GROUP_SATA_FEATURESENABLED = "SATA Features Enabled";
		public const String GROUP_EXTENDEDCOMMANDS = "Extended Commands/Features Supported";
		public const String GROUP_EXTENDEDENABLE = "Extended Commands/Features Enabled";

		/// <summary>
		/// Labels for the derived active-mode rows, which are added without a word index or bit
		/// range.
		/// </summary>
		public const String UDMA_ACTIVE = "Ultra-DMA Mode Active";
		public const String DMA_ACTIVE = "DMA Mode Active";

		/// <summary>
		/// The trailing colon matters: the transport-version builder always removes one last
		/// character, which is this colon when no flag was appended.
		/// </summary>
		public const String VALUE_PATA = "Parallel (PATA) :";
		public const String VALUE_SATA = "Serial (SATA) :";
		public const String VALUE_RESERVED = "Reserved";
		public const String VALUE_UNKNOWN = "Unknown";
		/// <summary>
		/// Shown both as the value of the active DMA row and as the value of the rows that replace
		/// the Ultra-DMA and multiword DMA lists.
		/// </summary>
		public const String VALUE_NONE = "None";
		public const String VALUE_MAXIMUM = "Maximum";
		public const String VALUE_HIGH = "High";
		public const String VALUE_NOTDEFINED = "Not Defined";
		public const String VALUE_VALID = "Valid";
		public const String VALUE_NOTVALID = "Not Valid";

		// general configuration
		// group 1
		public const int GENERAL_CONFIG_WORD = 0;
		/// <summary>
		/// Bit positions within the 16-bit word at the offset declared just before them; the _BIT
		/// constants are shift amounts, not masks.
		/// </summary>
		public const int DEVICE_TYPE_BIT = 15;
		public const int REMOVABLE_DEVICE_BIT = 7;
		public const int FIXED_DEVICE_BIT = 6;		
		
		/// <summary>
		/// Byte offset of word 1; every offset constant here is twice the ATA word number, e.g.
		/// MAJOR_VERSION_NUMBER 160 is word 80.
		/// </summary>
		public const int NUM_OF_CYLINDERS = 2;

		public const int SPECIFIC_CONFIGURATION = 4;		
		public const int NUM_OF_HEADS = 6;

		public const int RETIRED_4 = 8;
		public const int RETIRED_5 = 10;
		public const int NUM_OF_SECTORS = 12;
		public const int CURRENT_CAPACITY_CHS = 14;		
		/// <summary>
		/// Offset and length pairs in bytes; the serial number spans 20 bytes, words 10-19.
		/// </summary>
		public const int SERIAL_NUMBER_OFFSET = 20;
		public const int SERIAL_NUMBER_LEN = 20;
		
		public const int RETIRED_20 = 40;
		public const int RETIRED_21 = 42;
		public const int ECC_BYTES = 44;
		public const int FIRMWARE_REVISION_OFFSET = 46;
		public const int FIRMWARE_REVISION_LEN = 8;
		
		/// <summary>
		/// The model name spans 40 bytes, words 27-46.
		/// </summary>
		public const int MODEL_NAME_OFFSET = 54;
		public const int MODEL_NAME_LEN = 40;
		/// <summary>
		/// Word 47; the value mask is applied to the low byte read from this offset.
		/// </summary>
		public const int RW_MULTIPLE_COMMANDS = 94;
		public const int RW_MULTIPLE_VALID_BIT = 15;
		public const int RW_MULTIPLE_VALUE_MASK = 0x00FF;
		public const int TRUSTED_FEATURE_SET = 96;
		public const int TFS_SUPPORTED_BIT = 0;
		public const int TFS_MANDATORY_BIT = 14;
		/// <summary>
		/// Word 49, read at several points for LBA, DMA, IORDY and standby timer bits.
		/// </summary>
		public const int CAPABILITIES_1 = 98;
		public const int DMA_SUPPORTED_BIT = 8;
		public const int LBA_SUPPORTED_BIT = 9;
		public const int IORDY_DISABLEABLE_BIT = 10;
		public const int IORDY_SUPPORTED_BIT = 11;
		public const int STANDBY_TIMER_VALUES_SUPPORTED_BIT = 13;


		public const int CAPABILITIES_2 = 100;
		public const int CAPABILITIES_2_MANDATORY_BIT = 14;

		public const int PIO_DATA_TIMING = 102;
		public const int DMA_DATA_TIMING = 104;
		/// <summary>
		/// Word 53; bits 0, 1 and 2 gate the current geometry, the timing block and the Ultra-DMA
		/// rows.
		/// </summary>
		public const int FIELDS_VALID = 106;
		public const int CURRENT_VALUES_BIT = 0;
		public const int ADDITIONAL_TIMING_BIT = 1;
		public const int ULTRA_DMA_TIMING_BIT = 2;

		public const int NUM_OF_CURRENT_CYLINDERS = 108;
		public const int NUM_OF_CURRENT_HEADS = 110;
		public const int NUM_OF_CURRENT_SECTORS = 112;
		public const int CURRENT_CAPACITY = 114;
		/// <summary>
		/// Word 59 serves two readings: its low byte is the current multiple setting, and bits
		/// 12-15 carry sanitize flags.
		/// </summary>
		public const int CURRENT_MULTIPLE_VALUES = 118;
		public const int MULTIPLE_SETTING_VALID_BIT = 8;
		public const int CURRENT_MULTIPLE_SETTING_MASK = 0x00FF;

		public const int SANITIZE_FEATURE_SET_SUPPORTED_BIT = 12;
		public const int CRYPTO_SCRAMBLE_EXT_SUPPORTED_BIT = 13;
		public const int OVERWRITE_EXT_SUPPORTED_BIT = 14;
		public const int BLOCK_ERASE_EXT_SUPPORTED_BIT = 15;

		public const int MAXIMUM_USER_LBA_28BIT_MODE = 120;
		public const int WORD_62_OBSOLETE = 124;
		/// <summary>
		/// Word 63; the low three bits list supported modes, and the _SELECTED_ bits 8-10 are where
		/// the shift loop looks.
		/// </summary>
		public const int MULTIWORD_DMA = 126;
		public const int DMA_MODE_SUPPORTED_MASK = 0x0007;
		public const int DMA_MODE_0_SUPPORTED_BIT = 0;
		public const int DMA_MODE_1_SUPPORTED_BIT = 1;
		public const int DMA_MODE_2_SUPPORTED_BIT = 2;
		public const int DMA_MODE_0_SELECTED_BIT = 8;
		public const int DMA_MODE_1_SELECTED_BIT = 9;
		public const int DMA_MODE_2_SELECTED_BIT = 10;

		/// <summary>
		/// Word 64; only its low byte is read, for the PIO 3 and 4 bits.
		/// </summary>
		public const int ADVANCED_PIO = 128;
		public const int PIO_MODE_3_SUPPORTED_BIT = 0;
		public const int PIO_MODE_4_SUPPORTED_BIT = 1;

		public const int MIN_MULTIWORD_DMA_TIMING = 130;
		public const int MANU_MULTIWORD_DMA_TIMING = 132;
		public const int MIN_PIO_WITHOUT_IORDY = 134;
		public const int MIN_PIO_WITH_IORDY = 136;
		/// <summary>
		/// Word 69, read both for the Additional Supported group and for the TRIM rows.
		/// </summary>
		public const int ADDITIONAL_SUPPORTED = 138;
		public const int READ_0_AFTER_TRIM_SUPPORTED_BIT = 5;
		public const int OPTIONAL_ATA_28BIT_SUPPORTED_BIT = 6;
		public const int EDRIVE_SUPPORTED_BIT = 7;
		public const int DL_MICROCODE_DMA_SUPPORTED_BIT = 8;
		public const int SET_MAX_DMA_SUPPORTED_BIT = 9;
		public const int WRITE_BUFFER_DMA_SUPPORTED_BIT = 10;
		public const int READ_BUFFER_DMA_SUPPORTED_BIT = 11;
		public const int DCO_DMA_SUPPORTED_BIT = 12;
		public const int LPS_ALIGNMENT_ERROR_SUPPORTED_BIT = 13;
		public const int DETERMINISTIC_READ_SUPPORTED_BIT = 14;
		public const int CFAST_SPEC_SUPPORTED_BIT = 15;

		// SATA Specific
		public const int QUEUE_DEPTH = 150;
		/// <summary>
		/// Five-bit mask on word 75, whose value is shown plus one.
		/// </summary>
		public const int QUEUE_DEPTH_MASK = 0x001F;
		/// <summary>
		/// Word 76; the GEN bits feed the revision row and the rest feed the SATA capability rows.
		/// </summary>
		public const int SATA_CAPABILITIES = 152;
		public const int GEN1_SUPPORTED_BIT = 1;
		public const int GEN2_SUPPORTED_BIT = 2;
		public const int GEN3_SUPPORTED_BIT = 3;
		public const int NCQ_SUPPORTED_BIT = 8;
		public const int HIPM_SUPPORTED_BIT = 9;
		public const int PHY_EVENT_COUNTERS_SUPPORTED_BIT = 10;
		public const int UNLOAD_DURING_NCQ_SUPPORTED_BIT = 11;
		public const int NCQ_PRIORITY_INFO_SUPPORTED_BIT = 12;
		public const int HOST_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT = 13;
		public const int DEVICE_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT = 14;
		public const int RDLOG_DMAEXT_EQUIV_RDLOG_EXT_SUPPORTED_BIT = 15;
		/// <summary>
		/// Word 77; the code shifts it right once before applying the speed mask.
		/// </summary>
		public const int SATA_ADDITIONAL_CAPABILITIES = 154;
		public const int SATA_NEGOTIATED_SPEED_MASK = 0x0007;
		public const int SATA_1_SPEED_NEGOTIATED_VALUE = 1;
		public const int SATA_2_SPEED_NEGOTIATED_VALUE = 2;
		public const int SATA_3_SPEED_NEGOTIATED_VALUE = 3;
		public const int NCQ_STREAMING_SUPPORTED_BIT = 4;
		public const int NCQ_QUEUE_MNGT_CMND_SUPPORTED_BIT = 5;
		/// <summary>
		/// Words 78 and 79 use the same bit numbering for supported and enabled features.
		/// </summary>
		public const int SATA_FEATURES_SUPPORTED = 156;
		public const int NON_0_BUFFER_OFFSETS_SUPPORTED_BIT = 1;
		public const int DMA_SETUP_AUTO_SUPPORTED_BIT = 2;
		public const int DIPM_SUPPORTED_BIT = 3;
		public const int IN_ORDER_DATA_SUPPORTED_BIT = 4;
		public const int SSP_SUPPORTED_BIT = 6;
		public const int PHYSLP_SUPPORTED_BIT = 8;
		public const int SATA_FEATURES_ENABLED = 158;
		public const int NON_0_BUFFER_OFFSETS_ENABLED_BIT = 1;
		public const int DMA_SETUP_AUTO_ENABLED_BIT = 2;
		public const int DIPM_ENABLED_BIT = 3;
		public const int IN_ORDER_DATA_ENABLED_BIT = 4;
		public const int SSP_ENABLED_BIT = 6;
		public const int DEVICE_AUTO_PARTIAL_SLUMBER_ENABLED_BIT = 7;
		public const int PHYSLP_ENABLED_BIT = 8;

		/// <summary>
		/// Word 80; only bits 1-10 are tested, from ACS3 downwards.
		/// </summary>
		public const int MAJOR_VERSION_NUMBER = 160;
		public const int ATA1_BIT = 1;
		public const int ATA2_BIT = 2;
		public const int ATA3_BIT = 3;
		public const int ATA4_BIT = 4;
		public const int ATA5_BIT = 5;
		public const int ATA6_BIT = 6;
		public const int ATA7_BIT = 7;
		public const int ATA8_BIT = 8;
		public const int ACS2_BIT = 9;
		public const int ACS3_BIT = 10;

		public const int MINOR_VERSION_NUMBER = 162;
		/// <summary>
		/// Words 82 and 83; feature bits are listed per word in the identify table.
		/// </summary>
		public const int COMMAND_SET_SUPPORTED = 164;
		public const int SMART_FEATURE_SUPPORTED_BIT = 0;
		public const int SECURITY_MODE_SUPPORTED_BIT = 1;
		public const int REMOVABLE_MEDIA_SUPPORTED_BIT = 2;
		public const int POWER_MANAGEMENT_SUPPORTED_BIT = 3;
		public const int WRITE_CACHE_SUPPORTED_BIT = 5;
		public const int READ_LOOK_AHEAD_SUPPORTED_BIT = 6;
		public const int RELEASE_INT_SUPPORTED_BIT = 7;
		public const int SERVICE_INT_SUPPORTED_BIT = 8;
		public const int DEVICE_RESET_COMMAND_SUPPORTED_BIT = 9;
		public const int HPA_FEATURE_SET_SUPPORTED_BIT = 10;
		public const int WRITE_BUFFER_SUPPORTED_BIT = 12;
		public const int READ_BUFFER_SUPPORTED_BIT = 13;
		public const int NOP_SUPPORTED_BIT = 14;
		public const int COMMAND_SETS_SUPPORTED = 166;
		public const int DOWNLOAD_MICROCODE_SUPPORTED_BIT = 0;
		public const int TCQ_FEATURE_SET_SUPPORTED_BIT = 1;
		public const int CFA_FEATURE_SET_SUPPORTED_BIT = 2;
		public const int APM_FEATURE_SET_SUPPORTED_BIT = 3;
		public const int PUIS_FEATURE_SET_SUPPORTED_BIT = 5;
		public const int SET_FEATURES_REQ_TO_SPINUP_BIT = 6;
		public const int SET_MAX_SECURITY_EXT_SUPPORTED_BIT = 8;
		public const int AAM_FEATURE_SET_SUPPORTED_BIT = 9;
		public const int ADDR_48_BIT_SUPPORTED_BIT = 10;
		public const int DCO_FEATURE_SET_SUPPORTED_BIT = 11;
		public const int FLUSH_CACHE_SUPPORTED_BIT = 12;
		public const int FLUSH_CACHE_EXT_SUPPORTED_BIT = 13;
		public const int COMMAND_SETS_BIT_14 = 14;

		/// <summary>
		/// Word 84; its bits 15:14 must read 01 before its group is shown.
		/// </summary>
		public const int COMMAND_SET_FEATURE_SUPPORTED = 168;
		public const int SMART_ERROR_LOGGING_SUPPORTED_BIT = 0;
		public const int SMART_SELF_TEST_SUPPORTED_BIT = 1;
		public const int MEDIA_SERIAL_NUMBER_SUPPORTED_BIT = 2;
		public const int MEDIA_CARD_PASS_THRU_SUPPORTED_BIT = 3;
		public const int STREAMING_FEATURE_SET_SUPPORTED_BIT = 4;
		public const int GPL_FEATURE_SET_SUPPORTED_BIT = 5;
		public const int FUA_EXT_SUPPORTED_BIT = 6;
		public const int DMA_QUEUED_FUA_EXT_SUPPORTED_BIT = 7;
		public const int WWN_SUPPORTED_BIT = 8;
		public const int IDLE_IMMED_UNLOAD_SUPPORTED_BIT = 13;
		public const int COMMAND_SET_FEATURE_BIT_14 = 14;

		/// <summary>
		/// Words 85 and 86 hold the enabled state of the features in words 82 and 83.
		/// </summary>
		public const int SET_FEATURE_ENABLED1 = 170;
		public const int SMART_FEATURE_ENABLED1_BIT = 0;
		public const int SECURITY_MODE_ENABLED1_BIT = 1;

		public const int POWER_MANAGEMENT_SUPPORTED1_BIT = 3;
		public const int WRITE_CACHE_ENABLED1_BIT = 5;
		public const int READ_LOOK_AHEAD_ENABLED1_BIT = 6;
		public const int RELEASE_INT_ENABLED1_BIT = 7;
		public const int SERVICE_INT_ENABLED1_BIT = 8;
		public const int DEVICE_RESET_COMMAND_SUPPORTED1_BIT = 9;
		public const int HPA_FEATURE_SET_SUPPORTED1_BIT = 10;
		public const int WRITE_BUFFER_SUPPORTED1_BIT = 12;
		public const int READ_BUFFER_SUPPORTED1_BIT = 13;
		public const int NOP_SUPPORTED1_BIT = 14;
		public const int SET_FEATURE_ENABLED2 = 172;
		public const int DOWNLOAD_MICROCODE_SUPPORTED2_BIT = 0;
		public const int TCQ_FEATURE_SET_SUPPORTED2_BIT = 1;
		public const int CFA_FEATURE_SET_SUPPORTED2_BIT = 2;
		public const int APM_FEATURE_SET_ENABLED2_BIT = 3;
		public const int PUIS_FEATURE_SET_ENABLED2_BIT = 5;
		public const int SET_FEATURES_REQ_TO_SPINUP2_BIT = 6;
		public const int SET_MAX_SECURITY_EXT_ENABLED2_BIT = 8;
		public const int AAM_FEATURE_SET_ENABLED2_BIT = 9;
		public const int ADDR_48_BIT_SUPPORTED2_BIT = 10;
		public const int DCO_FEATURE_SET_SUPPORTED2_BIT = 11;
		public const int FLUSH_CACHE_SUPPORTED2_BIT = 12;
		public const int FLUSH_CACHE_EXT_SUPPORTED2_BIT = 13;
		public const int EXT_COMMAND_SETS_VALID_BIT = 15;
		/// <summary>
		/// Word 87; the identify table reads it only for its 01 validity pattern.
		/// </summary>
		public const int COMMAND_SET_FEATURE_DEFAULT = 174;
		public const int SMART_ERROR_LOGGING_SUPPORTED2_BIT = 0;
		public const int SMART_SELF_TEST_SUPPORTED2_BIT = 1;
		public const int MEDIA_SERIAL_NUMBER_VALID_BIT = 2;
		public const int MEDIA_CARD_PASS_THRU_SUPPORTED2_BIT = 3;
		public const int GPL_FEATURE_SET_SUPPORTED2_BIT = 5;
		public const int FUA_EXT_SUPPORTED2_BIT = 6;
		public const int DMA_QUEUED_FUA_EXT_SUPPORTED2_BIT = 7;
		public const int WWN_SUPPORTED2_BIT = 8;
		public const int IDLE_IMMED_UNLOAD_SUPPORTED2_BIT = 13;
		public const int COMMAND_SET_FEATURE2_BIT_14 = 14;

		/// <summary>
		/// Word 88; low byte lists supported Ultra-DMA modes, high byte marks the selected one.
		/// </summary>
		public const int ULTRA_DMA_MODES = 176;
		public const int UDMA_MODE_SUPPORTED_MASK = 0x7F;
		public const int UDMA_MODE_0_BIT = 0;
		public const int UDMA_MODE_1_BIT = 1;
		public const int UDMA_MODE_2_BIT = 2;
		public const int UDMA_MODE_3_BIT = 3;
		public const int UDMA_MODE_4_BIT = 4;
		public const int UDMA_MODE_5_BIT = 5;
		public const int UDMA_MODE_6_BIT = 6;

		/// <summary>
		/// Word 89; erase time in two-minute units, with 0 and 255 as special values.
		/// </summary>
		public const int SECURITY_ERASE_TIME_TO_UA = 178;
		public const int ENHANCED_SECURITY_ERASE_TIME = 180;
		/// <summary>
		/// Word 91, read as a single byte.
		/// </summary>
		public const int CURRENT_APM_LEVEL_VALUE = 182;
		public const int MASTER_PASSWORD_REVISION_CODE = 184;
		public const int HARDWARE_RESET_RESULT = 186;
		public const int HRR_BIT_0 = 0;
		public const int HRR_DEVICE_NUMBER_MASK = 0x0006;
		public const int HRR_DEVICE_0_PASSED_DIAG_BIT = 3;
		public const int HRR_DEVICE_0_PDIAG_BIT = 4;
		public const int HRR_DEVICE_0_DASP_BIT = 5;
		public const int HRR_DEVICE_0_RESPONSE_DEVICE_1_BIT = 6;
		public const int HRR_DEVICE_DETECTED_CBLID_BIT = 13;
		public const int HRR_BIT_14 = 14;
		public const int ACOUSTIC_MANAGEMENT = 188;
		public const int CURRENT_AAM_VALUE_MASK = 0x00FF;
		public const int VENDOR_RECOMMENDED_AAM_VALUE_MASK = 0xFF00;

		public const int STREAM_MIN_REQUEST_SIZE = 190;
		public const int STREAM_TRANSFER_TIME = 192;
		public const int STREAM_ACCESS_LATENCY = 194;
		public const int STREAM_PERFORMANCE_GRANULARITY = 196;

		/// <summary>
		/// Words 100-103, read as one 64-bit value.
		/// </summary>
		public const int MAXIMUM_USER_LBA_48BIT_MODE = 200;
		public const int STREAM_TRANSFER_TIME_PIO = 208;
		public const int DATA_SET_CMND_MAX_SC = 210;
		/// <summary>
		/// Word 106; bit 14 validates it, bit 13 flags multiple logical per physical sectors, and
		/// the low nibble is a power of two.
		/// </summary>
		public const int SECTOR_SIZE_INFO = 212;
		public const int SECTORS_PER_PHYSICAL_SECTOR_MASK = 0x000F;
		public const int LOGICAL_SECTOR_OVER_256_WORDS = 12;
		public const int MULTIPLE_LOG_PER_PHY_SECTORS = 13;
		public const int PHYSICAL_SECTOR_WORD_VALID = 14;
		public const int INTER_SEEK_DELAY = 214;
		/// <summary>
		/// Words 108-111 hold the world wide name; the masks split word 108 into a 4-bit authority
		/// and 12 OUI bits, and word 109 into 12 more OUI bits and a 4-bit ID nibble.
		/// </summary>
		public const ushort WWN1 = 216;
		public const int WWN1_NA_MASK = 0xF000;
		public const ushort WWN1_OUI_MASK = 0x0FFF;
		public const ushort WWN2 = 218;
		public const ushort WWN2_OUI_MASK = 0xFFF0;
		public const int WWN2_ID_MASK = 0x000F;
		public const int WWN3 = 220;
		public const int WWN4 = 222;
		public const int LOGICAL_SECTOR_SIZE = 234;

		/// <summary>
		/// Words 119 and 120; bit 14 must be set in each before its own group appears.
		/// </summary>
		public const int EXT_COMMAND_SET_SUPPORTED = 238;
		public const int WR_RD_VFY_FEATURE_SET_SUPPORTED_BIT = 1;
		public const int WRITE_UNCORR_EXT_SUPPORTED_BIT = 2;
		public const int LOG_DMA_EXT_CMNDS_SUPPORTED_BIT = 3;
		public const int DL_MICROCODE_MODE_3_SUPPORTED_BIT = 4;
		public const int FFC_FEATURE_SET_SUPPORTED_BIT = 5;
		public const int EXT_STATUS_REPORTING_SUPPORTED_BIT = 6;
		public const int EXT_POWER_CONDITIONS_SUPPORTED_BIT = 7;
		public const int EXT_COMMAND_SET_BIT_14 = 14;
		public const int EXT_COMMAND_SET_ENABLED = 240;
		public const int WR_RD_VFY_FEATURE_SET_ENABLED_BIT = 1;
		public const int WRITE_UNCORR_EXT_SUPPORTED2_BIT = 2;
		public const int LOG_DMA_EXT_CMNDS_SUPPORTED2_BIT = 3;
		public const int DL_MICROCODE_MODE_3_SUPPORTED2_BIT = 4;
		public const int FFC_FEATURE_SET_ENABLED_BIT = 5;
		public const int EXT_STATUS_REPORTING_ENABLED_BIT = 6;
		public const int EXT_POWER_CONDITIONS_ENABLED_BIT = 7;

		/// <summary>
		/// Word 128; bit 0 gates every other security row.
		/// </summary>
		public const int SECURITY_STATUS = 256;
		public const int SECURITY_SUPPORTED_BIT = 0;
		public const int SECURITY_ENABLED_BIT = 1;
		public const int SECURITY_LOCKED_BIT = 2;
		public const int SECURITY_FROZEN_BIT = 3;
		public const int SECURITY_COUNT_EXPIRED_BIT = 4;
		public const int ENHANCED_SECURITY_ERASE_SUPPORTED_BIT = 5;
		public const int MASTER_PASSWORD_CAPABILITY_BIT = 8;
		/// <summary>
		/// Word 160; the low 12 bits are the current in mA.
		/// </summary>
		public const int CFA_POWER_MODE = 320;
		public const int MAX_CURRENT_MASK = 0x0FFF;
		public const int CFA_POWER_MODE_1_DISABLED_BIT = 12;
		public const int CFA_POWER_MODE_1_CMNDS_BIT = 13;
		public const int CFA_POWER_MODE_SUPPORTED_BIT = 15;
		/// <summary>
		/// Word 163 packs four 3-bit fields: bits 2-0 PIO, 5-3 DMA, 8-6 current PIO and 11-9
		/// current DMA, matching the masks below.
		/// </summary>
		public const int CF_ADVANCED_IDE = 326;
		public const int ADV_PIO_MODE_MASK = 0x0007;
		public const int PIO_MODE_5_VALUE = 1;
		public const int PIO_MODE_6_VALUE = 2;
		public const int ADV_DMA_MODE_MASK = 0x0038;
		public const int DMA_MODE_3_VALUE = 1;
		public const int DMA_MODE_4_VALUE = 2;
		public const int ADV_CURRENT_PIO_MODE_MASK = 0x01C0;
		public const int PIO_MODE_5_SELECTED_VALUE = 1;
		public const int PIO_MODE_6_SELECTED_VALUE = 2;
		public const int ADV_CURRENT_DMA_MODE_MASK = 0x0E00;
		public const int DMA_MODE_3_SELECTED_VALUE = 1;
		public const int DMA_MODE_4_SELECTED_VALUE = 2;
		public const int CF_PCCARD_MODES = 328;
		
		public const int PCCARD_IO_TIMING_MODE_MASK = 0x0007;
		public const int PCCARD_250ns_IO_VALUE = 0;
		public const int PCCARD_120ns_IO_VALUE = 1;
		public const int PCCARD_100ns_IO_VALUE = 2;
		public const int PCCARD_80ns_IO_VALUE = 3;
		public const int PCCARD_MEM_TIMING_MODE_MASK = 0x0038;
		public const int PCCARD_250ns_MEM_VALUE = 0;
		public const int PCCARD_120ns_MEM_VALUE = 1;
		public const int PCCARD_100ns_MEM_VALUE = 2;
		public const int PCCARD_80ns_MEM_VALUE = 3;
		public const int PCCARD_UDMA_IO_MODE_MASK = 0x01C0;
		public const int PCCARD_UDMA_MEM_MODE_MASK = 0x0E00;
		public const int PCCARD_UDMA_SELECTED_MODE_MASK = 0x7000;
		public const int PCCARD_MODES_SUPPORTED_BIT = 15;
		
		/// <summary>
		/// Word 168; only the low nibble is decoded.
		/// </summary>
		public const int DEVICE_NOMINAL_FORM_FACTOR = 336;
		public const int FORM_FACTOR_MASK = 0x000F;
		public const int NO_FORM_FACTOR_VALUE = 0;
		public const int FORM_FACTOR_525_VALUE = 1;
		public const int FORM_FACTOR_35_VALUE = 2;
		public const int FORM_FACTOR_25_VALUE = 3;
		public const int FORM_FACTOR_18_VALUE = 4;
		public const int FORM_FACTOR_LESS18_VALUE = 5;
		/// <summary>
		/// Word 169; bit 0 reports TRIM.
		/// </summary>
		public const int DATA_SET_MANAGEMENT_SUPPORTED = 338;
		public const int TRIM_BIT_SUPPORTED_BIT = 0;
		
		public const int ADDITIONAL_PRODUCT_IDENTIFIER = 340;
		public const int CURRENT_MEDIA_SERIAL_NUMBER = 352;
		public const int MEDIA_SERIAL_NUMBER_LEN = 60;
		/// <summary>
		/// Word 206; bits 0 and 2-5 are listed in the SCT group.
		/// </summary>
		public const int SCT_COMMAND_TRANSPORT = 412;
		public const int SCT_CMND_TRANSPORT_SUPPORTED_BIT = 0;
		public const int SCT_WRRD_LONG_CMND_SUPPORTED_BIT = 1;
		public const int SCT_WR_SAME_CMND_SUPPORTED_BIT = 2;
		public const int SCT_ERR_RECOVERY_CMND_SUPPORTED_BIT = 3;
		public const int SCT_FEATURE_CMND_SUPPORTED_BIT = 4;
		public const int SCT_DATA_TBLS_CMND_SUPPORTED_BIT = 5;
		/// <summary>
		/// Word 209; the low 14 bits give the logical sector offset.
		/// </summary>
		public const int LOGICAL_SECTOR_ALIGNMENT = 418;
		public const int LOGICAL_SECTOR_OFFSET_MASK = 0x3FFF;

		public const int NV_CACHE_CAPABILITIES = 428;
		public const int NV_CACHE_POWER_MODE_SUPPORTED_BIT = 0;
		public const int NV_CACHE_POWER_MODE_ENABLED_BIT = 1;
		public const int NV_CACHE_FEATURE_SET_ENABLED_BIT = 4;
		public const int NV_CACHE_POWER_MODE_VERSION_MASK = 0x0F00;
		public const int NV_CACHE_FEATURE_SET_VERSION_MASK =  0xF000;
		public const int NV_CACHE_SIZE_IN_LOGICAL_BLOCKS = 430;
		public const int NOMINAL_MEDIA_ROTATION_RATE = 434;
		public const int NV_CACHE_OPTIONS = 438;
		public const int NV_CACHE_SPIN_UP_TIME_MASK = 0x00FF;
		/// <summary>
		/// Word 222; the top nibble, selected by TRANSPORT_TYPE_MASK, gives the transport type and
		/// the low bits its version flags.
		/// </summary>
		public const int TRANSPORT_MAJOR_VERSION_NUMBER = 444;
		public const int ATA8_APT_OR_AST_BIT = 0;
		public const int ATA7_OR_SATA1_BIT = 1;
		public const int SATAII_EXTENSIONS_BIT = 2;
		public const int SATA_REV25_BIT = 3;
		public const int SATA_REV26_BIT = 4;
		public const int SATA_REV30_BIT = 5;

		public const int TRANSPORT_TYPE_MASK = 0xF000;

		/// <summary>
		/// Word 223; zero suppresses its row.
		/// </summary>
		public const int TRANSPORT_MINOR_VERSION_NUMBER = 446;
		public const int EXTENDED_NUMBER_OF_USER_ADDR_SECTORS = 460;
		/// <summary>
		/// Words 234 and 235, the furthest reads the table makes.
		/// </summary>
		public const int MINIMUM_NUMBER_OF_BLOCK = 468;
		public const int MAXIMUM_NUMBER_OF_BLOCK = 470;
		/// <summary>
		/// Word 255, the last word of a 512-byte identify block.
		/// </summary>
		public const int INTEGRITY_WORD = 510;

		/// <summary>
		/// Returns false at the first partition whose starting offset is not a multiple of 4096,
		/// and true when every partition is aligned or none exist. numofpartitions is increased
		/// once per partition examined, so an early return leaves only the count seen so far.
		/// </summary>
		private bool is4kAligned(int index, ref int numofpartitions)
        {
			UInt64 offset = 0;
			try
            {
				// The index is appended as a decimal number, forming a query for the partitions of
				// one disk.
				String query = m_query + index.ToString();
				using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(query))
				using (System.Management.ManagementObjectCollection partitions = searcher.Get())
				foreach (System.Management.ManagementObject queryObj in partitions)
				{				
					numofpartitions++;
					// A 1,048,576-byte offset gives 1048576 % 4096 = 0 and passes; a 32,256-byte
					// offset leaves 3584 and ends the loop with false.
					offset = (UInt64) queryObj["StartingOffset"];
					if ((offset % 4096UL) > 0UL)
					{
						return false;
					}                    
				}
				return true;
			}
			catch(Exception e)
			{
				// Any failure, including the query itself or the cast of StartingOffset, is logged
				// and reported as not aligned; the caller then shows the no-partitions text if no
				// partition had been counted.
				m_dashboard.getDebugPrintInstance().print("queryStartingOffset exception: " + e.Message);
				return false;
			}
		}

		

		/// <summary>
		/// Public and overwritten on every showMain call, so its value reflects the last render
		/// request after the first-call override.
		/// </summary>
		public bool m_showOption;
	}
}
