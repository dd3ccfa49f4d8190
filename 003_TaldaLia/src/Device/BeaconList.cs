/*
 * Keeps the system's beacons in a list that can be restricted to one DeviceModel and can give each
 * added beacon the smallest unused positive index. Add rejects a beacon whose MAC address matches
 * a non-virtual beacon already listed. Update, Clear and the Filter setter all go through the
 * class's own Add and Remove, which subscribe or unsubscribe the list's handler on each beacon's
 * ChangedEvent and raise AddEvent or RemoveEvent. The handler turns a beacon's change into
 * ModifyEvent. WriteToFile and GeneratePrintPage render the same beacons as an Excel worksheet or
 * an HTML table, with optional columns chosen by flags and, for DeviceModel.X1, by the filter.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Winnovative.ExcelLib;
using System.Drawing;
using System;
using TaldaLia.Auxiliary;

namespace TaldaLia.Device
{
	/// <summary>
	/// Liste aller Beacons im System
	/// </summary>
	internal class BeaconList : List<Beacon>, ICloneable
	{
		// Add, Remove, Modify event delegates
		public delegate void AddDelegate(Beacon addedBeacon);
		/// <summary>
		/// Raised by Remove after the beacon has left the list, so handlers no longer find it
		/// there.
		/// </summary>
		public delegate void RemoveDelegate(Beacon removedBeacon);
		/// <summary>
		/// Raised through OnChangedHandler whenever a listed beacon raises its ChangedEvent.
		/// </summary>
		public delegate void ModifyDelegate(Beacon modifiedBeacon);

		// Add, Remove, Modify event variables
		public event AddDelegate AddEvent;
		public event RemoveDelegate RemoveEvent;
		public event ModifyDelegate ModifyEvent;

		/// <summary>
		/// DeviceModel.Unknown means no filtering; any other value limits the list to that model.
		/// </summary>
		private DeviceModel filter;
		/// <summary>
		/// The same handler instance is attached to each beacon in Add and Clone and detached in
		/// Remove.
		/// </summary>
		private Beacon.ChangedDelegate beaconChangedDelegate;

		/// <summary>
		/// Setting a model removes every listed beacon of another model through Remove, so
		/// RemoveEvent fires for each one. Setting Unknown only stops later filtering and does not
		/// bring removed beacons back.
		/// </summary>
		public DeviceModel Filter
		{
			get
			{
				return filter;
			}
			set
			{
				filter = value;
				if (filter != DeviceModel.Unknown)
				{
					// Removals are collected first because removing from the list inside the
					// foreach would invalidate its enumerator.
					List<Beacon> removeList = new List<Beacon>();

					foreach (Beacon beacon in this)
					{
						if (beacon.Model != filter)
							removeList.Add(beacon);
					}

					foreach (Beacon removeBeacon in removeList)
						this.Remove(removeBeacon);
				}
			}
		}

		/// <summary>
		/// Fixed at construction. When true, Add assigns beacon.Index and Remove resets it to -1.
		/// </summary>
		public bool ManageBeaconIndices
		{
			get;
			private set;
		}

		/// <summary>
		/// One static log4net logger for the type, named after BeaconList.
		/// </summary>
		private static readonly log4net.ILog log 
			 = log4net.LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

		/// <summary>
		/// By default the list does not manage beacon indices.
		/// </summary>
		public BeaconList()
			: this(false) { }

		public BeaconList( bool manageBeaconIndices )
		{
			beaconChangedDelegate = new Beacon.ChangedDelegate( OnChangedHandler );
			filter = DeviceModel.Unknown;
			this.ManageBeaconIndices = manageBeaconIndices;
		}
		/// <summary>
		/// Hinzufügen von Beacons
		/// </summary>
		/// <param name="beacon"></param>
		public new void Add( Beacon beacon )
		{
			// Search ignores virtual beacons, so only a clash with a real beacon's MAC address
			// causes the rejection.
			if ( Search( beacon.MacAddr ) != null )
				throw new Exception( "Beacon with the given MAC address already exists in the beacon list!" );

			// Rejected beacons are neither subscribed nor indexed, because both steps come after
			// these checks.
			if ( Filter != DeviceModel.Unknown && beacon.Model != Filter )
				throw new Exception( "Beacon with the given MAC address can't be added because of the set filter!" );

			beacon.ChangedEvent += beaconChangedDelegate;
			// FindIndex runs before base.Add, so the new beacon's own Index does not count as
			// taken.
			if ( ManageBeaconIndices )
				beacon.Index = this.FindIndex();

			base.Add( beacon );

			if ( beacon.IsVirtual )
				log.Info( "Beacon added (virtual)" );
			else
				log.Info( "Beacon added (MAC: " + beacon.MacAddrString + ")" );

			// Fire event, if anybody registered
			if ( AddEvent != null )
			{
				AddEvent( beacon );
			}
		}

		/// <summary>
		/// Returns the smallest positive integer that no listed beacon uses as its Index. It tries
		/// 1, 2, 3 and so on, rescanning the list each time. Example: with indices {1, 2, 4} it
		/// finds 1 and 2 in use, does not find 3, and returns 3. An empty list gives 1.
		/// </summary>
		private int FindIndex()
		{
			int maxIndex = 0;
			bool hasFound;

			do
			{
				hasFound = false;
				maxIndex++;

				foreach ( Beacon beacon in this )
				{
					if ( beacon.Index == maxIndex )
					{
						hasFound = true;
						break;
					}
				}
			}
			while ( hasFound );

			return maxIndex;
		}

		/// <summary>
		/// Does nothing for a beacon that is not in the list, so no event fires and no index
		/// changes.
		/// </summary>
		public void Remove( Beacon beacon )
		{
			if ( Contains( beacon ) )
			{
				// Detaching the handler stops a removed beacon from raising this list's
				// ModifyEvent.
				beacon.ChangedEvent -= beaconChangedDelegate;

				base.Remove( beacon );

				// -1 marks the beacon as unindexed, so its old number will be reused by the next
				// FindIndex.
				if ( ManageBeaconIndices )
					beacon.Index = -1;

				log.Info( "Beacon removed (MAC: " + beacon.MacAddrString + ")" );

				// Fire event, if anybody registered
				if ( RemoveEvent != null )
				{
					RemoveEvent( beacon );
				}
			}
		}

		/// <summary>
		/// Element mit bestimmter MAC-Adresse suchen
		/// </summary>
		/// <param name="macAddr"></param>
		/// <returns></returns>
		public Beacon Search( uint macAddr )
		{
			// Linear search that returns the first non-virtual match, or null if there is none.
			foreach( Beacon beacon in this )
			{
				if ( !beacon.IsVirtual && beacon.MacAddr == macAddr )
					return beacon;
			}
			return null;
		}

		/// <summary>
		/// Check for available beacons
		/// - Remove beacon from list which are not available anymore
		/// - Add new found beacons
		/// </summary>
		public void Update( uint[] macAddrArray )
		{
			// Remove beacons from beacon list which are not available anymore
			for ( int i = 0; i < this.Count; )
			{
				// Reconciles the list with the reported addresses. First it drops every beacon
				// whose MacAddr is missing from the array, virtual ones included. Then it adds a
				// new Beacon for each address that Search cannot find.
				bool stillAvailable = false;
				Beacon beacon = this[i];

				for ( int j = 0; j < macAddrArray.Length; j++ )
				{
					if ( macAddrArray[j] == beacon.MacAddr )
					{
						stillAvailable = true;
						break;
					}
				}

				if ( !stillAvailable )
				{
					// Remove shifts the later items left, so the scan restarts at 0 instead of
					// advancing. Beacons already kept are checked again, which costs time but
					// skips nothing.
					Remove( beacon );
					i = 0;
				}
				else
					++i;
			}

			// Add new beacons to beacon list
			for ( int j = 0; j < macAddrArray.Length; j++ )
			{
				// An address that appears twice in the array is added once, because the second
				// Search finds the beacon added first.
				if ( Search( macAddrArray[j] ) == null )
				{
					Beacon beacon = new Beacon( macAddrArray[j] );
					// Goes through Add, so with a Filter set a new beacon of another model makes
					// Add throw and ends the update.
					this.Add( beacon );
				}
			}
		}

		/// <summary>
		/// Linear count by Model. With a Filter set, only that model can be present.
		/// </summary>
		public int CountModelDependant( DeviceModel model )
		{
			int sum = 0;
			foreach ( Beacon beacon in this )
				if ( beacon.Model == model )
					++sum;

			return sum;
		}

		/// <summary>
		/// excelExportTableRow is used as the first column number and excelExportTableLine as the
		/// header row. Rows 1 and 2 hold the title and creation time, so the data starts in row 5.
		/// </summary>
		int excelExportTableRow = 1;
		int excelExportTableLine = 4;

		/// <summary>
		/// Write beacons to given file
		/// </summary>
		/// <param name="fileName"></param>
		public bool WriteToFile( string fileName,  bool showManufactoringDate, bool showOperatingDuration, bool showBootloaderInfo, bool showControllerInfo, bool showBuildInfo )
		{
			//
			// Prepare a new Excel worksheet
			//
			ExcelWorkbook workbook = new ExcelWorkbook( ExcelWorkbookFormat.Xls );
			workbook.LicenseKey = @"YOUR-EXCEL-LIBRARY-LICENSE-KEY";

			// Document properties and the sheet name go through the localisation lookup, which
			// takes a text id and a default string.
			workbook.DocumentProperties.Subject = MultiLang.ml.ml_string(709, "Prilano - Device List");
			workbook.DocumentProperties.Comments = MultiLang.ml.ml_string(710, "List of all devices");

			// Add a worksheet to the document
			ExcelWorksheet worksheet = workbook.Worksheets[0];
			worksheet.Name = MultiLang.ml.ml_string(732, "Devices");

			// Setup the A4 portrait page layout
			worksheet.PageSetup.PaperSize = ExcelPagePaperSize.A4Paper;
			worksheet.PageSetup.Orientation = ExcelPageOrientation.Portrait;
			worksheet.PageSetup.LeftMargin = 1;
			worksheet.PageSetup.RightMargin = 1;
			worksheet.PageSetup.TopMargin = 1;
			worksheet.PageSetup.BottomMargin = 1;

			// Standard Excel footer codes: page number in the centre, file name on the left, date
			// on the right.
			worksheet.PageSetup.CenterFooterFormat = @"&P";
			worksheet.PageSetup.LeftFooterFormat = @"&F";
			worksheet.PageSetup.RightFooterFormat = @"&D";

			// Data rows are white with thin borders. The header style below is white text on
			// black.
			ExcelCellStyle dataCellsStyle = workbook.Styles.AddStyle( "Cells");
			dataCellsStyle.Fill.FillType = ExcelCellFillType.SolidFill;
			dataCellsStyle.Fill.SolidFillOptions.BackColor = Color.White;
			dataCellsStyle.Font.Color = Color.Black;
			dataCellsStyle.Font.Size = 10;
			dataCellsStyle.Borders[ExcelCellBorderIndex.BottomBorder].LineStyle = ExcelCellLineStyle.Thin;
			dataCellsStyle.Borders[ExcelCellBorderIndex.TopBorder].LineStyle = ExcelCellLineStyle.Thin;
			dataCellsStyle.Borders[ExcelCellBorderIndex.LeftBorder].LineStyle = ExcelCellLineStyle.Thin;
			dataCellsStyle.Borders[ExcelCellBorderIndex.RightBorder].LineStyle = ExcelCellLineStyle.Thin;

			ExcelCellStyle headerCellsStyle = workbook.Styles.AddStyle( "Title");
			headerCellsStyle.Fill.FillType = ExcelCellFillType.SolidFill;
			headerCellsStyle.Fill.SolidFillOptions.BackColor = Color.Black;
			headerCellsStyle.Font.Color = Color.White;
			headerCellsStyle.Font.Size = 10;

			//
			// Table headline
			//
			int index = excelExportTableRow;
			// Each header cell is written at index and index is then advanced. The data loop must
			// advance index in the same order and under the same conditions so that the values
			// line up with these headers.
			int textRow = excelExportTableLine;
			worksheet[ textRow, index ].Text = MultiLang.ml.ml_string(7, "Serial number");
			index++;
			worksheet[ textRow, index ].Text = MultiLang.ml.ml_string(250, "W-LINK address");
			index++;
			// The inventory, battery type, owner and unit-information columns exist only when
			// Filter is DeviceModel.X1.
			if ( Filter == DeviceModel.X1 )
			{
				worksheet[ textRow, index ].Text = MultiLang.ml.ml_string(119, "Inventory number");
				index++;
			}
			worksheet[ textRow, index ].Text = MultiLang.ml.ml_string(83, "Self test");
			index++;
			worksheet[ textRow, index ].Text = MultiLang.ml.ml_string(84, "Battery");
			index++;
			
			if (Filter == DeviceModel.X1)
			{
				worksheet[textRow, index].Text = MultiLang.ml.ml_string(846, "Battery Type");
				index++;
			}
			

			// Stays 0 unless Filter is X1. The data loop uses it to skip the unit-information
			// cells when they cannot be filled.
			int UnitInformationColumns = 0;
			if (Filter == DeviceModel.X1)
			{
				worksheet[textRow, index].Text = MultiLang.ml.ml_string(26, "Owner");
				index++;

				int UnitInformationStart = index;

				worksheet[textRow, index].Text = "Lan"; index++;
				worksheet[textRow, index].Text = "PR"; index++;
				worksheet[textRow, index].Text = "Audio"; index++;
				worksheet[textRow, index].Text = "Look"; index++;
				worksheet[textRow, index].Text = "GC"; index++;
				worksheet[textRow, index].Text = "A2SMode"; index++;
				worksheet[textRow, index].Text = "A2STime"; index++;
				worksheet[textRow, index].Text = "VitDat"; index++;
				worksheet[textRow, index].Text = "WLink"; index++;
				worksheet[textRow, index].Text = "Cont"; index++;
				worksheet[textRow, index].Text = "RS"; index++;
				worksheet[textRow, index].Text = "Srv"; index++;
				worksheet[textRow, index].Text = "Reg"; index++;
				worksheet[textRow, index].Text = "Prc"; index++;
				worksheet[textRow, index].Text = "D2D"; index++;

				// The 15 literal headers above must match the 15 values that the data loop takes
				// from beacon.Configuration.ToString.
				UnitInformationColumns = index - UnitInformationStart;
				if (UnitInformationColumns != 15)
				{
					throw new Exception("Column number is invalid");
				}
			}

			if ( showOperatingDuration )
			{
				worksheet[textRow, index].Text = MultiLang.ml.ml_string(842, "Total operating duration (d:hh:mm)");
				index++;
				worksheet[textRow, index].Text = MultiLang.ml.ml_string(843, "Time in SEARCH");
				index++;
			}
			if ( showBootloaderInfo )
			{
				worksheet[textRow, index].Text = MultiLang.ml.ml_string(839, "Bootloader");
				index++;
			}
			if ( showControllerInfo )
			{
				worksheet[textRow, index].Text = MultiLang.ml.ml_string(840, "Controller");
				index++;
			}
			worksheet[textRow, index].Text = MultiLang.ml.ml_string(747, "FW version");
			index++;
			worksheet[textRow, index].Text = MultiLang.ml.ml_string(1024, "HW version");
			index++;

			worksheet[textRow, index].Text = MultiLang.ml.ml_string(92, "Warranty expires");
			index++;

			if ( showManufactoringDate )
			{

				worksheet[textRow, index].Text = MultiLang.ml.ml_string(189, "Manufacturing");
				index++;
			}

			// The last header does not advance index, so index is now the last used column.
			// Example: without X1 and without flags the columns are Serial 1, W-LINK 2, Self test
			// 3, Battery 4, FW 5, HW 6, Warranty 7, Next maintenance 8, so the style covers
			// columns 1 to 8.
			worksheet[textRow, index].Text = MultiLang.ml.ml_string(93, "Next maintenance");
			worksheet[textRow, 1, textRow, index].Style = headerCellsStyle;

			//
			// Fill with data	
			//
			index = excelExportTableRow;
			textRow = excelExportTableLine;
			foreach( Beacon beacon in this )
			{
				textRow++;
				// Each row starts again at the first column. Empty values still advance index,
				// which keeps later cells under their headers.
				index = 1;

				if ( beacon.Information.SerialNumber != "" )
					worksheet[ textRow, index ].Text = beacon.Information.SerialNumber;

				index++;

				if ( !beacon.IsVirtual )
					worksheet[ textRow, index ].Text = beacon.MacAddrString;

				index++;

				if ( Filter == DeviceModel.X1 )
				{
					if ( beacon.Information.InventoryNumber != "" )
						worksheet[ textRow, index ].Text = beacon.Information.InventoryNumber;

					index++;
				}
				// A self-test result is written only when the information was marked valid for
				// that request flag and is not null.
				if ( beacon.Information.IsValid( BeaconInformation.RequestFlags.SELFTEST_RESULT ) && beacon.Information.SelfTestResult != null )
				{
					worksheet[ textRow, index ].Text = beacon.Information.SelfTestResultString;
				}

				index++;

				if ( beacon.Information.IsValid( BeaconInformation.RequestFlags.BATTERY ) )
				{
					worksheet[ textRow, index ].Text = beacon.Information.BatteryLevel.ToString();
				}

				index++;

				if (Filter == DeviceModel.X1)
				{
					if (beacon.Information.IsValid(BeaconInformation.RequestFlags.BATTERY_TYPE))
					{
						switch (beacon.Information.BatteryType)
						{
							case BatteryType.Alkaline:
								worksheet[textRow, index].Text = MultiLang.ml.ml_string(848, "Alkaline");
								break;
							case BatteryType.Lithium:
								worksheet[textRow, index].Text = MultiLang.ml.ml_string(849, "Lithium");
								break;
							default:
								// An unrecognised battery type leaves an empty cell. If the type
								// is not valid, nothing is written, and the column is still
								// skipped below.
								worksheet[textRow, index].Text = "";
								break;
						}
					}

					index++;
				}

				if ( Filter == DeviceModel.X1 )
				{
					// A failing owner lookup leaves the cell empty, and index still advances past
					// the owner column.
					try
					{
						worksheet[textRow, index].Text = BeaconFont.Instance().ReplaceDeviceNewlines(beacon.Configuration.Owner, " ");
					}
					catch { }
					index++;

					try
					{
						// The configuration is rendered as ';'-separated text and split into one
						// cell per value. Any other count than 15 throws into the catch.
						string[] data = beacon.Configuration.ToString(false, true, false, ';' ).Split( ';' );
						if ( data.Length != 15 )
							throw new Exception( "Unexpected number of values" );

						for (int i=0; i < 15; i++)
						{
							worksheet[textRow, index].Text = data[i];
							index++;
						}
					}
					catch
					{
						// On failure, index skips all UnitInformationColumns (15) cells so that
						// the later columns keep their place.
						for ( int i = 0; i < UnitInformationColumns; i++ )
							index++;
					}
				}

				// The optional blocks that follow write in the same order as their headers. Each
				// value is wrapped in a try whose empty catch leaves the cell blank and still
				// advances index.
				if ( showOperatingDuration )
				{
					try
					{
						worksheet[textRow, index].Text = StringHelper.SecondsToDaysHoursMinutes( beacon.Information.DeviceLifeTime, true );
					}
					catch
					{
					}
					index++;

					try
					{
						worksheet[textRow, index].Text = StringHelper.SecondsToDaysHoursMinutes( beacon.Information.DeviceRxTime, true );
					}
					catch
					{
					}
					index++;
				}
				if ( showBootloaderInfo )
				{
					try
					{
						worksheet[textRow, index].Text = beacon.Information.BootloaderVersion.ToString();
					}
					catch
					{
					}
					index++;
				}
				if ( showControllerInfo )
				{
					try
					{
						worksheet[textRow, index].Text = BeaconInformation.BuildControllerInfo( beacon.Information.ControllerChip );
					}
					catch
					{
					}
					index++;
				}
				// showBuildInfo selects the extended firmware version text. Both variants fill the
				// single FW version column.
				try
				{
					if ( showBuildInfo )
						worksheet[textRow, index].Text = beacon.Information.SwVersion.ToExtendedString();
					else
						worksheet[textRow, index].Text = beacon.Information.SwVersion.ToString();
				}
				catch
				{
				}
				index++;

				try
				{
					worksheet[textRow, index].Text = beacon.Information.HwVersion.ToString();
				}
				catch
				{
				}

				index++;


				// DateTime.MinValue means no date is known, and the cell is then left blank.
				if ( beacon.Information.WarrantyDate != DateTime.MinValue )
					worksheet[ textRow, index ].Text = beacon.Information.WarrantyDate.DateToLocalString();

				index++;

				if ( showManufactoringDate )
				{
					worksheet[ textRow, index ].Text = beacon.Information.DeviceNumber;

					index++;
				}

				// The last cell does not advance index, so the style range below ends exactly at
				// the last column.
				if ( beacon.Information.NextServiceDate != DateTime.MinValue )
					worksheet[ textRow, index ].Text = beacon.Information.NextServiceDate.DateToLocalString();

				worksheet[textRow, 1, textRow, index].Style = dataCellsStyle;
			}

			// With no beacons, textRow is still the header row and the range would end above its
			// start, so autofit is skipped.
			if ( Count > 0 )
				worksheet[excelExportTableLine + 1, 1, textRow, index].AutofitColumns();

			//
			// Title
			//
			ExcelRange titleCell = worksheet[ "A1" ];
			// Title and creation time are written after the table, in rows 1 and 2, above the
			// header row.
			worksheet[ "A1" ].Text = MultiLang.ml.ml_string(711, "Prilano - Device List");
			titleCell.RowHeightInPoints = 18;
			titleCell.Style.Font.Color = Color.Black;
			titleCell.Style.Font.Bold = true;
			titleCell.Style.Font.Size = 24;
			titleCell.AutofitRows();

			//
			// Time
			//
			ExcelRange createTimeCell = worksheet[ "A2" ];
			// The timestamp uses DateTime.Now in the current culture's default format.
			createTimeCell.Text = MultiLang.ml.ml_string(245, "Created") + " " + DateTime.Now.ToString();
			createTimeCell.Style.Font.Color = Color.Black;
			createTimeCell.Style.Font.Italic = true;
			createTimeCell.Style.Font.Size = 10;
			createTimeCell.AutofitRows();
			// A failing save is logged and reported as false. In both cases the finally block
			// closes the workbook and frees its resources.
			try
			{
				// Save the workbook in Xls format
				workbook.Save( fileName );
			}
			catch ( Exception ex )
			{
				log.Error( "Write device list failed.", ex );
				return false;
			}
			finally
			{
				// Close the workbook, and release all resources
				workbook.Close();
			}
			return true;
		}

		/// <summary>
		/// Builds the whole HTML page as one string. Each column is shown unless its configuration
		/// key reads as false: when GetBool fails, the negation makes the condition true and the
		/// column is included. Some columns also require Filter to be X1 or one of the show flags.
		/// </summary>
		public string GeneratePrintPage( bool showManufactoringDate, bool showOperatingDuration, bool showBootloaderInfo, bool showControllerInfo, bool showBuildInfo )
		{
			string page = "";

			page += "<html>";
			page += "<head>";
			page += "<style type=\"text/css\">";
			page += "body {font-family: \"Arial\"; }";
			page += "</style>";
			page += "</head>";
			page += "<body bgcolor=\"#FFFFFF\" text=\"#000000\">";
			page += "<table width=\"100%\" border=\"0\" align=\"center\">";
			page += "<tr>";

			bool value;
			// The same condition is evaluated again for each data row, so the configuration is
			// read once per column per row.
			if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/SerialNumber", out value ) || value )
				page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(7, "Serial number") + "</strong></font></td>"; //Serial number

			if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/MacAddr", out value ) || value )
				page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(250, "W-LINK address") + "</strong></font></td>"; //W-LINK address

			if ( ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/InventoryNumber", out value ) || value ) && Filter == DeviceModel.X1 )
				page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(119, "Inventory number") + "</strong></font></td>"; //Inventory number

			if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/SelfTestResult", out value ) || value )
				page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(83, "Self test") + "</strong></font></td>"; //Self test

			if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/BatteryLevel", out value ) || value )
				page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(84, "Battery") + "</strong></font></td>"; //Battery

			if ( (!Setup.Configuration.GetBool("/Configuration/Print/DeviceList/Column/BatteryType", out value) || value) && Filter == DeviceModel.X1 )
				page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(846, "Battery Type") + "</strong></font></td>"; //Battery Type

			// The literal header cells here are listed in a different order from the Excel export
			// and include Owner. Their number must match the cells the data rows produce from the
			// configuration text.
			if ((!Setup.Configuration.GetBool("/Configuration/Print/DeviceList/Column/Configuration", out value) || value) && Filter == DeviceModel.X1)
			{
				page += "<td><font size=\"-4\"><strong>Lan</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>PR</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>Owner</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>Audio</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>Look</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>GC</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>A2SendMode</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>A2S Time</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>VitDat</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>WLink</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>Cont</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>Res</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>Srv</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>Prc</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>Reg</strong></font></td>";
				page += "<td><font size=\"-4\"><strong>D2D</strong></font></td>";
			}

			if ( showOperatingDuration )
			{
				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/DeviceLifeTime", out value ) || value )
					page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(842, "Total operating duration (d:hh:mm)") + "</strong></font></td>";

				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/DeviceRxTime", out value ) || value )
					page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(843, "Time in SEARCH") + "</strong></font></td>";
			}
			if ( showBootloaderInfo )
			{
				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/BootloaderVersion", out value ) || value )
					page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(839, "Bootloader") + "</strong></font></td>";
			}
			if ( showControllerInfo )
			{
				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/ControllerChip", out value ) || value )
					page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(840, "Controller") + "</strong></font></td>";
			}
			if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/SwVersion", out value ) || value )
				page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(747, "FW version") + "</strong></font></td>";
			if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/HwVersion", out value ) || value )
				page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(1025, "HW version") + "</strong></font></td>";

			if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/WarrantyDate", out value ) || value )
				page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(1034, "Warranty expires") + "</strong></font></td>"; //Warranty expires

			if ( showManufactoringDate )
			{
				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/ManufacturingDate", out value ) || value )
					page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(189, "Manufacturing") + "</strong></font></td>";
			}

			if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/NextServiceDate", out value ) || value )
				page += "<td><font size=\"-4\"><strong>" + MultiLang.ml.ml_string(93, "Next maintenance") + "</strong></font></td>"; //Next maintenance

			// Each header cell is matched by exactly one data cell per row, because the data loop
			// repeats each header condition.
			page += "</tr>";

			for ( int i = 0; i < Count; i++ )
			{
				page += "<tr>";

				// Missing values are shown as the localised "Unknown" text (inventory uses "None")
				// rather than left empty.
				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/SerialNumber", out value ) || value )
				{
					if ( this[i].Information.SerialNumber != "" )
						page += "<td><font size=\"-4\">" + this[i].Information.SerialNumber + "</font></td>";
					else
						page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
				}

				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/MacAddr", out value ) || value )
				{
					if ( this[i].IsVirtual )
						page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
					else
						page += "<td><font size=\"-4\">" + this[i].MacAddrString + "</font></td>";
				}

				if ( ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/InventoryNumber", out value ) || value ) && Filter == DeviceModel.X1 )
				{
					if ( this[i].Information.InventoryNumber != "" )
						page += "<td><font size=\"-4\">" + this[i].Information.InventoryNumber + "</font></td>";
					else
						page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(160, "None") + "</font></td>";
				}

				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/SelfTestResult", out value ) || value )
					page += "<td><font size=\"-4\">" + this[i].Information.SelfTestResultString + "</font></td>";

				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/BatteryLevel", out value ) || value )
				{
					// The battery level is followed by a percent sign and a tab inside the cell.
					if ( this[i].Information.IsValid( BeaconInformation.RequestFlags.BATTERY ) )
						page += "<td><font size=\"-4\">" + this[i].Information.BatteryLevel.ToString() + "%\t</font></td>";
					else
						page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
				}

				if ( (!Setup.Configuration.GetBool("/Configuration/Print/DeviceList/Column/BatteryType", out value) || value) && Filter == DeviceModel.X1 )
				{
					if (this[i].Information.IsValid( BeaconInformation.RequestFlags.BATTERY_TYPE ))
					{
						switch (this[i].Information.BatteryType)
						{
							case BatteryType.Alkaline:
								page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(848, "Alkaline") + "</font></td>";
								break;
							case BatteryType.Lithium:
								page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(849, "Lithium") + "</font></td>";
								break;
							default:
								page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
								break;
						}
					}
					else
					{
						page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
					}
				}

				if ((!Setup.Configuration.GetBool("/Configuration/Print/DeviceList/Column/Configuration", out value) || value) && Filter == DeviceModel.X1)
				{
					try
					{
						// Every ';' becomes a cell boundary. Example: "a;b;c" becomes three cells
						// holding a, b and c, with the opening and closing tags added around the
						// whole string.
						page += "<td><font size=\"-4\">" + this[i].Configuration.ToString( false, true, true, ';' ).Replace( ";", "</font></td><td><font size=\"-4\">") + "</font></td>";
					}
					catch
					{
						// On failure, 16 empty cells are written in place of the configuration
						// values.
						System.Text.StringBuilder values = new System.Text.StringBuilder();
						for(int j = 0; j < 16; j++)
							values.Append( "<td><font size=\"-4\">" + string.Empty + "</font></td>" );

						page += values.ToString();
					}
				}

				if ( showOperatingDuration )
				{
					if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/DeviceLifeTime", out value ) || value )
					{
						try
						{
							page += "<td><font size=\"-4\">" + StringHelper.SecondsToDaysHoursMinutes( this[i].Information.DeviceLifeTime, true ) + "</font></td>";
						}
						catch
						{
							page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
						}
					}

					if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/DeviceRxTime", out value ) || value )
					{
						try
						{
							page += "<td><font size=\"-4\">" + StringHelper.SecondsToDaysHoursMinutes( this[i].Information.DeviceRxTime, true ) + "</font></td>";
						}
						catch
						{
							page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
						}
					}
				}
				if ( showBootloaderInfo )
				{
					if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/BootloaderVersion", out value ) || value )
					{
						try
						{
							// The null-conditional call turns a null bootloader version into an
							// empty cell rather than an exception.
							page += "<td><font size=\"-4\">" + this[i].Information.BootloaderVersion?.ToString() + "</font></td>";
						}
						catch
						{
							page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
						}
					}
				}
				if ( showControllerInfo )
				{
					if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/ControllerChip", out value ) || value )
					{
						try
						{
							page += "<td><font size=\"-4\">" + BeaconInformation.BuildControllerInfo( this[i].Information.ControllerChip ) + "</font></td>";
						}
						catch
						{
							page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
						}
					}
				}
				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/SwVersion", out value ) || value )
				{
					try
					{
						if ( showBuildInfo )
							page += "<td><font size=\"-4\">" + this[i].Information.SwVersion.ToExtendedString() + "</font></td>";
						else
							page += "<td><font size=\"-4\">" + this[i].Information.SwVersion.ToString() + "</font></td>";
					}
					catch
					{
						page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
					}
				}
				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/HwVersion", out value ) || value )
				{
					try
					{
						page += "<td><font size=\"-4\">" + this[i].Information.HwVersion.ToString() + "</font></td>";
					}
					catch
					{
						page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
					}
				}

				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/WarrantyDate", out value ) || value )
				{
					if ( this[i].Information.WarrantyDate != DateTime.MinValue )
						page += "<td><font size=\"-4\">" + this[i].Information.WarrantyDate.DateToLocalString() + "</font></td>";
					else
						page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>"; //Unknown
				}

				if ( showManufactoringDate )
				{
					if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/ManufacturingDate", out value ) || value )
					{
						try
						{
							page += "<td><font size=\"-4\">" + this[i].Information.DeviceNumber + "</font></td>";
						}
						catch
						{
							page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>";
						}
					}
				}

				if ( !Setup.Configuration.GetBool( "/Configuration/Print/DeviceList/Column/NextServiceDate", out value ) || value )
				{
					// The colour depends on ServiceAlert first: red when it is set, otherwise
					// orange for ServiceWarning, otherwise the default colour.
					if ( this[i].Information.NextServiceDate != DateTime.MinValue )
					{
						if ( this[i].ServiceAlert )
							page += "<td><font size=\"-4\" color=\"#FF0000\">"; //Red
						else if ( this[i].ServiceWarning )
							page += "<td><font size=\"-4\" color=\"#FF8000\">"; //Orange
						else
							page += "<td><font size=\"-4\">";

						page += this[i].Information.NextServiceDate.DateToLocalString();
						page += "</font></td>";
					}
					else
						page += "<td><font size=\"-4\">" + MultiLang.ml.ml_string(159, "Unknown") + "</font></td>"; //Unknown
				}

				page += "</tr>";
			}

			// Closes the table and the document. No totals or footer are added.
			page += "</table></p></body></html>";

			return page;
		}

		/// <summary>
		/// Beacon-Liste leeren
		/// </summary>
		public new void Clear()
		{
			// Always removes the first item through Remove, so each beacon is unsubscribed, loses
			// its managed index and raises RemoveEvent. An empty list does nothing.
			while (this.Count > 0)
				Remove(this[0]);
		}

		/// <summary>
		/// Handle beacon changed event
		/// </summary>
		/// <param name="beacon"></param>
		void OnChangedHandler( Beacon beacon )
		{
			// Fire event, if anybody registered
			if (ModifyEvent != null)
			{
				// Forwards the beacon that changed, unchanged, to ModifyEvent subscribers.
				ModifyEvent( beacon );
			}
		}

		/// <summary>
		/// Creates a shallow copy of the list.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// Creates a shallow copy. It keeps ManageBeaconIndices, so the copy uses index
			// management in the same way.
			BeaconList cloned = new BeaconList( ManageBeaconIndices );
			// The copy gets its own storage and subscribers; the beacons themselves are shared.
			cloned.filter = filter;
			// AddRange bypasses the class's Add, so there is no duplicate or filter check, no new
			// index and no AddEvent. The beacons keep the indices and order they had.
			cloned.AddRange( this );
			// Each shared beacon is now subscribed by both lists, so a change raises ModifyEvent
			// on the original list and on the copy.
			foreach ( Beacon beacon in cloned )
				beacon.ChangedEvent += cloned.beaconChangedDelegate;
			return cloned;
		}
	}
}
