/*
 * Builds a report of diagnostic trouble codes as a PdfSharp document and saves it where the user
 * picks in a file dialog. The constructor fixes a culture from the registry and a resource
 * manager, and every label is looked up through that pair. CreateDTCPDF reads the entries for one
 * slot from the shared AppClass instance. It lays out the header and a five-column table with the
 * private DrawText, DrawGridLines and DrawImage helpers, and splits each description with
 * WordWrap. Layout is a running vertical offset in points that grows by 15 per printed line, and a
 * fresh page is begun when the next entry would pass 790.
 */
namespace GarraNia
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Forms;
    using PdfSharp;
    using PdfSharp.Drawing;
    using PdfSharp.Pdf;
    using PdfSharp.Pdf.Annotations;
    using Application = System.Windows.Application;
    using MessageBox = System.Windows.MessageBox;

    //====================================================================================
    public class PDF
    {
        /// <summary>
        /// Shared application state; CreateDTCPDF reads dtcInfo from it and the text helpers read
        /// isChinese.
        /// </summary>
        private AppClass appClass = null;

        protected XColor backColor;
        protected XColor backColor2;
        protected XColor shadowColor;
        protected double borderWidth;
        protected XPen borderPen;
        //====================================================================================
        internal ResourceManager res_man;   // declare Resource manager to access to specific cultureinfo
        internal CultureInfo cul;       // declare culture info
        //====================================================================================
        public PDF()
        {
            appClass = AppClass.Instance;

            // The second path differs only by the Wow6432Node segment, so the value is also found
            // under the 32-bit registry view on 64-bit Windows.
            String regpath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\ValteLio Ltd\\BRATAVIK SST App Hub\\Lang";
            String regpathWow64 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\ValteLio Ltd\\BRATAVIK SST App Hub\\Lang";
            String CultureString = string.Empty;
            try
            {
                // Registry.GetValue returns the supplied default when the value name is missing
                // and null when the key is missing; the ?? maps both onto the same sentinel.
                CultureString = (Microsoft.Win32.Registry.GetValue(regpath, "cul", "not_found") ?? "not_found").ToString();
                if (CultureString == "not_found")
                {
                    CultureString = (Microsoft.Win32.Registry.GetValue(regpathWow64, "cul", "not_found") ?? "not_found").ToString();
                }
                if (CultureString == "not_found")
                {
                    // Neither registry view had the value, so English (US) labels are used.
                    CultureString = "en-US";
                }
            }
            catch (Exception e1)
            {
                // Any failure reading the registry, such as denied access, also falls back to
                // English (US).
                CultureString = "en-US";
            }
            // GetCultureInfo sits outside the try, so an unrecognised culture name taken from the
            // registry throws CultureNotFoundException from the constructor.
            cul = CultureInfo.GetCultureInfo(CultureString);
            // Strings are looked up from GarraNia.Strings using the culture read from the registry,
            // not the thread culture.
            res_man = new System.Resources.ResourceManager("GarraNia.Strings", System.Reflection.Assembly.GetExecutingAssembly());
        }
        //====================================================================================
        private void DrawImage(XGraphics gfx, int number, string imagePath, int x, int y)
        {
            // The image is loaded from disk for each call and disposed after drawing; it is placed
            // at its natural size with its top-left corner at x, y in points, and a missing file
            // throws.
            using (XImage image = XImage.FromFile(imagePath))
            {
                // Left position in point

                gfx.DrawImage(image, x, y);
            }
        }
        //====================================================================================
        private void DrawText(PdfPage page, XGraphics gfx, int verticalPos, int horizontalPos, bool isBold, string text)
        {
            // Fixed 7-point Arial; the layout rectangle starts 2 points right of and below the
            // given position, is 10 high and as wide as the page, so a call at (418, 77) draws
            // text whose top-left is at (420, 79).
            XFont font = null;
            if (isBold)
            {
                font = new XFont("Arial", 7, XFontStyleEx.Bold);
            }
            else
            {
                font = new XFont("Arial", 7, XFontStyleEx.Regular);
            }

            gfx.DrawString(text, font, XBrushes.Black, new XRect(horizontalPos + 2, verticalPos + 2, page.Width, 10), XStringFormats.TopLeft);
        }
        //====================================================================================
        private void DrawText(PdfPage page, XGraphics gfx, int verticalPos, int horizontalPos, bool isBold, string text, int fontSize)
        {
            // Same placement as the 7-point overload but with a caller-chosen size; of the text
            // helpers, only this overload looks at isChinese.
            XFont font = null;
            if (isBold)
            {
                font = new XFont("Arial", fontSize, XFontStyleEx.Bold);
            }
            else
            {
                font = new XFont("Arial", fontSize, XFontStyleEx.Regular);
            }

            // For Chinese output the Arial font is replaced by Arial Unicode MS, keeping the bold
            // or regular style chosen above.
            if (appClass.isChinese)
            {
                if(isBold)
                {
                     font = new XFont("Arial Unicode MS", fontSize, XFontStyleEx.Bold);
                }
                else
                {
                    font = new XFont("Arial Unicode MS", fontSize, XFontStyleEx.Regular);
                }
            }

            gfx.DrawString(text, font, XBrushes.Black, new XRect(horizontalPos + 2, verticalPos + 2, page.Width, 10), XStringFormats.TopLeft);
        }
        //====================================================================================
        private void DrawText(PdfPage page, XGraphics gfx, int verticalPos, int horizontalPos, bool isBold, string text, int fontSize, bool isItalic)
        {
            // Bold is checked first, so passing both bold and italic gives bold only.
            XFont font = null;
            if (isBold)
            {
                font = new XFont("Arial", fontSize, XFontStyleEx.Bold);
            }
            else if(isItalic)
            {
                font = new XFont("Arial", fontSize, XFontStyleEx.Italic);
            }
            else
            {
                font = new XFont("Arial", fontSize, XFontStyleEx.Regular);
            }

            gfx.DrawString(text, font, XBrushes.Black, new XRect(horizontalPos + 2, verticalPos + 2, page.Width, 10), XStringFormats.TopLeft);
        }
        //====================================================================================
        private void DrawTextWhite(PdfPage page, XGraphics gfx, int verticalPos, int horizontalPos, bool isBold, string text)
        {
            // Same as the 7-point black overload but with a white brush, for text drawn over a
            // dark fill.
            XFont font = null;
            if (isBold)
            {
                font = new XFont("Arial", 7, XFontStyleEx.Bold);
            }
            else
            {
                font = new XFont("Arial", 7, XFontStyleEx.Regular);
            }

            gfx.DrawString(text, font, XBrushes.White, new XRect(horizontalPos + 2, verticalPos + 2, page.Width, 10), XStringFormats.TopLeft);
        }
        //=======================================================================================================================
        // draw dotted grid lines on end of each line so that spaces line up nicely in table - also pen width for drawing table //
        private void DrawGridLines(XGraphics gfx, double verticalPosition, double penWidth, bool isShaded, bool isGrey, int numLines)
        {
            // Draws five adjoining cells at x 49, 124, 174, 249 and 489 with widths 75, 50, 75,
            // 240 and 60, so the row spans 49 to 549 and each cell edge sits one point left of its
            // column's text.
            XPen pen = new XPen(XColors.Black, penWidth);
            // Raising the box one point keeps its top edge above the text, which DrawText places
            // two points below the same position.
            verticalPosition -= 1;

            // Depth follows the 15-point line step: a description wrapped onto 3 lines gives a
            // 45-point tall row.
            int drawDepth = numLines * 15;
            // nice thin lines for column definition

            if (isShaded)
            {
                // Shading is checked before grey, so a row asked for both gets light grey.
                gfx.DrawRectangle(pen, XBrushes.LightGray, 49, verticalPosition, 75, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.LightGray, 124, verticalPosition, 50, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.LightGray, 174, verticalPosition, 75, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.LightGray, 249, verticalPosition, 240, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.LightGray, 489, verticalPosition, 60, drawDepth);
            }
            else if (isGrey)
            {
                gfx.DrawRectangle(pen, XBrushes.Gray, 49, verticalPosition, 75, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.Gray, 124, verticalPosition, 50, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.Gray, 174, verticalPosition, 75, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.Gray, 249, verticalPosition, 240, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.Gray, 489, verticalPosition, 60, drawDepth);
            }
            else
            {
                // Transparent fill draws outlines only.
                gfx.DrawRectangle(pen, XBrushes.Transparent, 49, verticalPosition, 75, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.Transparent, 124, verticalPosition, 50, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.Transparent, 174, verticalPosition, 75, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.Transparent, 249, verticalPosition, 240, drawDepth);
                gfx.DrawRectangle(pen, XBrushes.Transparent, 489, verticalPosition, 60, drawDepth);
            }
        }

        // create PDF file of DTCs read from user's car
        public void CreateDTCPDF(int dtcSlotNum, string VIN, bool previewPDF, DateTime dtcReadDateTime, string partName, string serialNumber,
            string dlrCompanyName, string dlrLine1, string dlrLine2, string dlrTown, string dlrCounty, string dlrCountry, string dlrPostCode,
            string dtcAppVersion, string menuAppVersion, string menuAppType, string registration)
        {
            // The document lives only in memory until the user confirms the save dialog at the
            // end.
            PdfDocument pdfDocument = new PdfDocument();

            // according to PDF library can use Document Information to set Title of document
            pdfDocument.Info.Title = "ValteLio Ltd " + System.DateTime.Now.Year.ToString();

            // Create an empty page
            PdfPage page = pdfDocument.AddPage();

            // Get an XGraphics object for drawing
            XGraphics gfx = XGraphics.FromPdfPage(page);

            // The logo comes from the Images folder under the application base directory and is
            // drawn at (400, 30) on the first page and on every continuation page.
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + @"\Images" + @"\" + "DA.BMP";
            DrawImage(gfx, 0, imagePath, 400, 30);

            XFont fontText = new XFont("Arial", 12, XFontStyleEx.Underline);

            // Any exception here, including a missing logo image or a bad slot number, ends the
            // report with nothing saved and is passed on, so the caller shows the PDF error.
            try
            {
                DataView dv = new DataView();
                if (dv != null)
                {
                    // Flips after each table entry so that alternate rows are light grey.
                    bool altShade = false;    // for providing alt shades on table lines
                    DrawText(page, gfx, 77, 418, true, "www.valtelio.com");
                    // Offset in points from the top of the page; every printed line moves it down
                    // 15.
                    int currentPosition = 30;
                    // Address lines are lowered before ToTitleCase because ToTitleCase leaves
                    // all-capital words unchanged; lowering first turns "HIGH STREET" into "High
                    // Street".
                    TextInfo ti = new CultureInfo("en-GB", false).TextInfo;
                    if (appClass.isChinese)
                    {
                        ti = new CultureInfo("zh-CN", false).TextInfo;
                    }
                    // Each address part prints only when it is not blank, so the header shrinks
                    // with missing parts; Trim on a null argument throws, so each string passed in
                    // must be non-null.
                    if (dlrCompanyName.Trim() != String.Empty)
                    {
                        DrawText(page, gfx, currentPosition, 50, true, ti.ToTitleCase(dlrCompanyName.ToLower()), 10); currentPosition += 15;
                    }
                    if (dlrLine1.Trim() != String.Empty)
                    {
                        DrawText(page, gfx, currentPosition, 50, true, ti.ToTitleCase(dlrLine1.ToLower()), 10); currentPosition += 15;
                    }
                    if (dlrLine2.Trim() != String.Empty)
                    {
                        DrawText(page, gfx, currentPosition, 50, true, ti.ToTitleCase(dlrLine2.ToLower()), 10); currentPosition += 15;
                    }
                    if (dlrTown.Trim() != String.Empty)
                    {
                        DrawText(page, gfx, currentPosition, 50, true, ti.ToTitleCase(dlrTown.ToLower()), 10); currentPosition += 15;
                    }
                    if (dlrCounty.Trim() != String.Empty)
                    {
                        DrawText(page, gfx, currentPosition, 50, true, ti.ToTitleCase(dlrCounty.ToLower()), 10); currentPosition += 15;
                    }
                    if (dlrCountry.Trim() != String.Empty)
                    {
                        DrawText(page, gfx, currentPosition, 50, true, ti.ToTitleCase(dlrCountry.ToLower()), 10); currentPosition += 15;
                    }
                    if (dlrPostCode.Trim() != String.Empty)
                    {
                        DrawText(page, gfx, currentPosition, 50, true, dlrPostCode.ToUpper(), 10); currentPosition += 15;   // uppercase as some customers have entered it in lower case
                    }
                    currentPosition += 15;  // add space before next stage

                    // Details use two label/value column pairs: labels at x 50 and 330, values at
                    // x 150 and 475.
                    DrawText(page, gfx, currentPosition, 330, true, partName + res_man.GetString("TXT_SERIAL_NUM_COLON", cul), 10);
                    DrawText(page, gfx, currentPosition, 475, false, serialNumber, 10);
                    DrawText(page, gfx, currentPosition, 50, true, res_man.GetString("TXT_VEHICLE_VIN_COLON", cul), 10);
                    DrawText(page, gfx, currentPosition, 150, false, VIN, 10);
                    currentPosition += 15;
                    DrawText(page, gfx, currentPosition, 330, true, res_man.GetString("TXT_DTC_RC_COLON", cul), 10);
                    DrawText(page, gfx, currentPosition, 475, false, "V" + dtcAppVersion, 10);
                    DrawText(page, gfx, currentPosition, 50, true, res_man.GetString("TXT_DTCS_READ_COLON", cul), 10);
                    // DateTime.ToString formats with the thread's current culture, not the report
                    // culture held in cul.
                    DrawText(page, gfx, currentPosition, 150, false, dtcReadDateTime.ToString(), 10);
                    currentPosition += 15;
                    // The print time is captured once and reused for the continuation page headers
                    // and the suggested file name.
                    string nowDateTime = System.DateTime.Now.ToString();
                    DrawText(page, gfx, currentPosition, 50, true, res_man.GetString("TXT_DTCS_PRINTED_COLON", cul), 10);
                    DrawText(page, gfx, currentPosition, 150, false, nowDateTime, 10);
                    DrawText(page, gfx, currentPosition, 330, true, menuAppType + ":", 10);
                    DrawText(page, gfx, currentPosition, 475, false, "V" + menuAppVersion, 10);
                    currentPosition += 15;
                    // The registration line and its 15-point step appear only when a registration
                    // was given.
                    if (registration.Trim() != String.Empty)
                    {
                        DrawText(page, gfx, currentPosition, 50, true, res_man.GetString("TXT_REGISTRATION_COLON", cul), 10);
                        DrawText(page, gfx, currentPosition, 150, false, registration, 10);
                        currentPosition += 15;
                    }
                    currentPosition += 15;
                    // The heading shows how many entries the slot's dtcData collection holds.
                    DrawText(page, gfx, currentPosition, 50, true, appClass.dtcInfo[dtcSlotNum].dtcData.Count.ToString() + res_man.GetString("TXT_DTCS_LOGGED", cul), 10);
                    currentPosition += 15;

                    // DTCS COLUMNS //
                    int DtcNo = 50;
                    // Column text x positions, each one point right of the matching cell edge in
                    // DrawGridLines.
                    int Ecu = 125;
                    int Distance = 175;
                    int Descr = 250;
                    int Status = 490;

                    int numCount = 1;
                    // Header row: a single grey row with bold column titles.
                    DrawGridLines(gfx, currentPosition, 0.75, false, true, 1);
                    DrawText(page, gfx, currentPosition, DtcNo, true, res_man.GetString("TXT_DTC", cul), 10);
                    DrawText(page, gfx, currentPosition, Ecu, true, res_man.GetString("TXT_ECU", cul), 10);
                    DrawText(page, gfx, currentPosition, Distance, true, res_man.GetString("TXT_DISTANCE", cul), 10);
                    DrawText(page, gfx, currentPosition, Descr, true, res_man.GetString("TXT_DESCRIPTION", cul), 10);
                    DrawText(page, gfx, currentPosition, Status, true, res_man.GetString("TXT_STATUS", cul), 10);
                    currentPosition += 15;
                    // pageCount is the number of the page being drawn; totalPages counts the pages
                    // created so far and goes up by one at each break.
                    int pageCount = 1;
                    int totalPages = 1;
                    // Entries are printed in the collection's enumeration order.
                    foreach (KeyValuePair<int, AppClass.DTCData> pair in appClass.dtcInfo[dtcSlotNum].dtcData)
                    {
                        // Descriptions wrap at 50 characters, and each piece takes its own
                        // 15-point line.
                        List<string> dtcDescr = WordWrap(pair.Value.dtcDescription, 50);
                        // Breaks before an entry that would pass 790: at position 760 a 3-line
                        // description needs 760 + 45 = 805, so the footer is written at y 800 and
                        // a new page starts.
                        if (currentPosition + (dtcDescr.Count() * 15) > 790)
                        {
                            totalPages += 1;
                            DrawText(page, gfx, 800, 475, false, res_man.GetString("TXT_PAGE_SPACE", cul) + pageCount.ToString() + res_man.GetString("TXT_SPACE_OF_SPACE", cul) + totalPages.ToString(), 10);
                            // add another page
                            pageCount++;
                            // A new page needs its own XGraphics; all later drawing goes through
                            // the replaced gfx.
                            page = pdfDocument.AddPage();
                            // Get an XGraphics object for drawing
                            gfx = XGraphics.FromPdfPage(page);
                            DrawImage(gfx, 0, imagePath, 400, 30);
                            // Shading restarts, so the first entry on each new page is unshaded.
                            altShade = false;    // for providing alt shades on table lines
                            DrawText(page, gfx, 77, 418, true, "www.valtelio.com");
                            // Continuation pages repeat only the VIN, read time, print time and
                            // registration; the dealer address, versions and column header row are
                            // not drawn again.
                            currentPosition = 30;
                            DrawText(page, gfx, currentPosition, 50, true, res_man.GetString("TXT_VEHICLE_VIN_COLON", cul), 10); DrawText(page, gfx, currentPosition, 150, false, VIN, 10); currentPosition += 15;
                            DrawText(page, gfx, currentPosition, 50, true, res_man.GetString("TXT_DTCS_READ_COLON", cul), 10); DrawText(page, gfx, currentPosition, 150, false, dtcReadDateTime.ToString(), 10); currentPosition += 15;
                            DrawText(page, gfx, currentPosition, 50, true, res_man.GetString("TXT_DTCS_PRINTED_COLON", cul), 10); DrawText(page, gfx, currentPosition, 150, false, nowDateTime, 10); currentPosition += 15;
                            if (registration != String.Empty)
                            {
                                DrawText(page, gfx, currentPosition, 50, true, res_man.GetString("TXT_REGISTRATION_COLON", cul), 10); DrawText(page, gfx, currentPosition, 150, false, registration, 10);
                            }
                            // Leaves two lines of space between the short header and the first
                            // table row.
                            currentPosition += (15 * 2);
                        }

                        // The row box is as tall as the wrapped description and is shaded on
                        // alternate entries.
                        DrawGridLines(gfx, currentPosition, 0.75, altShade, false, dtcDescr.Count());
                        DrawText(page, gfx, currentPosition, DtcNo, false, pair.Value.dtcNumber, 10);

                        DrawText(page, gfx, currentPosition, Ecu, false, pair.Value.ecuName, 10);

                        // The comparison is case-insensitive, so "0KM" is hidden as well; a null
                        // distance would throw here.
                        if (pair.Value.distance.ToLower() != "0km")     // hide value if distance is 0km in PDF or UI to avoid confusion
                        {
                            DrawText(page, gfx, currentPosition, Distance, false, pair.Value.distance, 10);
                        }

                        // An empty status stays empty; any other code is replaced by translated
                        // text or by a blank.
                        string statusText = pair.Value.dtcStatus;
                        if (pair.Value.dtcStatus != string.Empty)
                        {
                            // These exact codes are matched before the first-character switch,
                            // because "03" and "01235" both begin with '0' and would otherwise
                            // fall to the blank default.
                            if (pair.Value.dtcStatus == "03" || pair.Value.dtcStatus == "01235")    // combined status values shown as permanent
                            {
                                // The translated text goes into a local copy, so the shared dtcInfo
                                // entry keeps the status code for later reports and readers.
                                statusText = res_man.GetString("TXT_PERMANENT", cul);
                            }
                            else
                            {
                                // Only the first character decides the text for other codes, so
                                // "35" shows as intermittent.
                                switch (pair.Value.dtcStatus[0])
                                {
                                    case '3':
                                        statusText = res_man.GetString("TXT_INTERMITTENT", cul);
                                        break;
                                    case '2':
                                        statusText = res_man.GetString("TXT_TEMPORARY", cul);
                                        break;
                                    case '5':
                                        statusText = res_man.GetString("TXT_HISTORIC", cul);
                                        break;
                                    case '7':
                                        statusText = res_man.GetString("TXT_WARNING_LAMP", cul);
                                        break;
                                    // A code whose first character is not 3, 2, 5 or 7 shows as
                                    // blank.
                                    default:
                                        statusText = "";
                                        break;
                                }
                            }
                        }

                        // The warning-lamp text is drawn at 9 points instead of 10; the check
                        // compares translated strings, not status codes.
                        if (statusText != res_man.GetString("TXT_WARNING_LAMP", cul))
                        {
                            DrawText(page, gfx, currentPosition, Status - 2, false, statusText, 10);      // minus 2 to make Status column stand out to user
                        }
                        else
                        {
                            DrawText(page, gfx, currentPosition, Status - 2, false, statusText, 9);
                        }

                        // Each wrapped piece is drawn on its own line in the description column
                        // and moves the position down 15.
                        foreach (string s in dtcDescr)
                        {
                            DrawText(page, gfx, currentPosition, Descr, false, s, 10);
                            currentPosition += 15;
                        }
                        // These two steps cancel out, so an entry's height is exactly its wrapped
                        // line count. WordWrap returns at least one piece even for empty text, so
                        // every entry moves at least 15 points.
                        currentPosition -= 15;  // DTCs without descr passed to this so add a line on end
                        currentPosition += 15;  // next line
                        altShade = !altShade;
                        numCount++;
                    }

                    // Footer for the final page, which the loop never writes.
                    DrawText(page, gfx, 800, 475, false, res_man.GetString("TXT_PAGE_SPACE", cul) + pageCount.ToString() + res_man.GetString("TXT_SPACE_OF_SPACE", cul) + totalPages.ToString(), 10);

                    #region WriteToPDFFileSelector
                    // write DTCs to PDF file
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "*.pdf|*.PDF";
                    saveFileDialog.DefaultExt = "PDF";
                    saveFileDialog.FilterIndex = 1;
                    // Removes slashes, colons and spaces from the print time to build a name of
                    // the form VIN_stamp.pdf; a time such as 13:45:10 becomes 134510, while
                    // separators used by other cultures stay in the name.
                    string fileTimeStamp = nowDateTime.Replace("/", String.Empty);
                    fileTimeStamp = fileTimeStamp.Replace(":", String.Empty);
                    fileTimeStamp = fileTimeStamp.Replace(" ", String.Empty);
                    saveFileDialog.FileName = VIN + "_" + fileTimeStamp + ".pdf";
                    // The dialog is modal; any result other than OK drops the document without
                    // saving.
                    DialogResult result = saveFileDialog.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // get user prodded filename and save PDF doc
                        String filepath = saveFileDialog.FileName;
                        // A save failure throws and is passed to the caller by the catch below.
                        pdfDocument.Save(filepath);
                        if (previewPDF)
                        {
                            // Starting the saved file path lets the shell open it in the default
                            // PDF viewer.
                            System.Diagnostics.Process.Start(filepath);
                        }
                    }
                    #endregion WriteToPDFFileSelector
                }
            }
            catch (Exception e1)
            {
                throw;
            }
        }
        //====================================================================================
        private void DrawSignatureLine(XGraphics gfx)
        {
            // A 200-point horizontal line at y 730, running from x 350 to 550.
            XPen pen = new XPen(XColors.Black, 1);
            gfx.DrawLine(pen, 350, 730, 550, 730);
        }
        //====================================================================================
        public static List<string> WordWrap(string text, int maxLineLength)
        {
            // Splits text into lines of about maxLineLength characters, cutting just after the
            // last break character in reach, cutting hard when no break character is found, and
            // always cutting before a CRLF pair.
            List<string> list = new List<string>();
            int currentIndex;
            int lastWrap = 0;
            // Trim set for each piece; commas, hyphens and the other break characters stay at the
            // end of a piece because the cut falls after them.
            char[] whitespace = new char[] { ' ', '\r', '\n', '\t' };   // leave the new lines in!
            do
            {
                // When the rest fits, it is taken whole; otherwise the search runs back from index
                // lastWrap + maxLineLength, inclusive. For "ABC DEF GHI" with 5, it finds the
                // space at 3 and cuts at 4, then finds the space at 7, then takes the rest, giving
                // "ABC", "DEF", "GHI".
                currentIndex = lastWrap + maxLineLength > text.Length ? text.Length :
                    (text.LastIndexOfAny(new char[] { ' ', ',', '.', '?', '!', ':', ';', '-', '\n', '\r', '\t' },
                    Math.Min(text.Length - 1, lastWrap + maxLineLength)) + 1);
                // No break character after lastWrap, so the cut is made at maxLineLength:
                // "ABCDEFGHIJKL" with 5 gives "ABCDE", "FGHIJ", "KL".
                if (currentIndex <= lastWrap)
                    currentIndex = Math.Min(lastWrap + maxLineLength, text.Length);
                // check for \r\n in string
                if (text.Substring(lastWrap, currentIndex - lastWrap).Contains("\r\n"))
                {
                    // The piece is cut just before the CRLF. When the CRLF starts the piece, the
                    // cut is made one character in so that lastWrap still advances; "AB\r\nCD"
                    // therefore gives "AB", then an empty piece, then "CD".
                    int newLineFound = text.Substring(lastWrap, currentIndex - lastWrap).IndexOf("\r\n");
                    if (newLineFound == 0)
                    {
                        newLineFound += 1;
                    }
                    currentIndex = lastWrap + newLineFound;
                }
                // Trimming removes the leftover \r or \n and any edge spaces.
                list.Add(text.Substring(lastWrap, currentIndex - lastWrap).Trim(whitespace));
                lastWrap = currentIndex;
            } while (currentIndex < text.Length);
            return list;
        }
        //====================================================================================
        private void DrawRectangle(XGraphics gfx, int number)
        {
            // Draws a fixed 100 by 10 point outline at (10, 510).
            XPen pen = new XPen(XColors.Black, 1);
            gfx.DrawRectangle(pen, 10, 510, 100, 10);
        }
    }
}
