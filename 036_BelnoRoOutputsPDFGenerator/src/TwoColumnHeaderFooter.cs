using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using BelnoRo.Logic.Preferences;
using Image = iTextSharp.text.Image;

namespace BelnoRo.Outputs.PDFGenerator
{

	/// <summary>
	/// Helper for page event handling within the PDF document. This handles things like adding the header and footer
	/// to every page and adding watermarks to the backgroudn that allow the prepared PDF to be visually customized.
	/// </summary>
	public class TwoColumnHeaderFooter : PdfPageEventHelper
	{
		/// <summary>
		/// Reference all settings and properties from the outer scope (ef PDF object) within our page event helper.
		/// You can pass a method the settings and properties but it just isn't as convenient as having this nested class
		/// reference the outer object.
		/// </summary>
		internal PDFSettings Settings { get; set; }

		private const int FooterBottomMargin = 25;
		private const int FooterLeftMargin = 50;
		private const int FooterRightMargin = 15;

		private PdfTemplate _template;
		private BaseFont _font;
		private iTextSharp.text.Image _footerImage;

		/// <summary>
		/// Header image that may change between first page and other pages. When writing each page, the content of this
		/// image will be written. The image content can be changed between setting certain pages - this is how the first
		/// page has a different background than all other pages.
		/// </summary>
		public iTextSharp.text.Image HeaderImage;

		/// <summary>
		/// String representation of the date the PDF was generated.
		/// </summary>
		public string TestDate { get; set; }

		public override void OnOpenDocument(PdfWriter writer, Document document)
		{
			base.OnOpenDocument(writer, document);
			iTextSharp.text.Rectangle pageSize = document.PageSize;

			try
			{
				// initializte the common font
				_font = BaseFont.CreateFont(BaseFont.HELVETICA_BOLD, BaseFont.CP1252, false);

				// initialize the header on each page
				var descent = _font.GetDescentPoint(TestDate, 8);
				// The template is a placeholder stamped into every footer now and filled only in
				// OnCloseDocument, once the total page count is known. Its height is raised by the
				// descent so descenders in the date are not clipped.
				_template = writer.DirectContent.CreateTemplate(350, 40 - descent);

				// create the footer image and move the top edge up to the top of the image
				try
				{
					var bmpStream = new MemoryStream();
					Properties.Resources.ba500logo.Save(bmpStream, System.Drawing.Imaging.ImageFormat.Png);

					// GetBuffer returns the whole backing array, which can be longer than the
					// written PNG data; the PNG decoder reads only up to its own end marker.
					_footerImage = Image.GetInstance(bmpStream.GetBuffer());
					_footerImage.ScalePercent(23);

					// Anchors the logo to the bottom-right corner, vertically centred on 28 points
					// above the page bottom, so it lines up with the footer text baseline at 25.
					_footerImage.SetAbsolutePosition(pageSize.GetRight(FooterRightMargin + _footerImage.ScaledWidth),
													 pageSize.GetBottom(28f - _footerImage.ScaledHeight / 2));
				}
				catch (Exception)
				{
				}

				// create the header image for first page, try/catch for safety since this is a .NET object
				try
				{
					// create the new background and save it out
					using (var img = System.Drawing.Image.FromFile(Settings.BackgroundImagePg1))
					{
						AddCompanyLogo(img);

						// sqve the background image into memory and set up the pdf document to use it
						var s = new MemoryStream();
						img.Save(s, System.Drawing.Imaging.ImageFormat.Bmp);
						// Disposing here and again at the end of the using block is harmless,
						// because the image was already saved into the stream.
						img.Dispose();
						// The stream must be rewound after saving, or GetInstance would read from
						// its end and find no data.
						s.Seek(0, SeekOrigin.Begin);
						HeaderImage = Image.GetInstance(s);

						MakeImageAsPageHeader(HeaderImage, pageSize);
					}
				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
			}
		}

		private static void AddCompanyLogo(System.Drawing.Image img)
		{
			if (!BelnoRo.Logic.Preferences.Settings.HasCompanyLogo)
				return;

			using (var logoImg = System.Drawing.Image.FromStream(BelnoRo.Logic.Preferences.Settings.GetCompanyLogo()))
			{

				// The logo box is in pixels of the first-page background bitmap, not PDF points,
				// so it only fits backgrounds large enough to contain it.
				var logoRect = new System.Drawing.Rectangle(1780, 280, 590, 220);

				var logoImgResized = ResizeImage(logoImg, logoRect.Width, logoRect.Height);
				// Centres the resized logo inside the box; for example, a 590x110 result sits at
				// (1780, 335).
				var pos = new System.Drawing.Point((logoRect.Width - logoImgResized.Width) / 2 + logoRect.X, (logoRect.Height - logoImgResized.Height) / 2 + logoRect.Y);
				var destRect = new System.Drawing.Rectangle(pos, new System.Drawing.Size(logoImgResized.Width, logoImgResized.Height));

				using (var gImg = System.Drawing.Graphics.FromImage(img))
				{
					// Whitening the whole box first covers whatever the background held there, so
					// letterboxed margins around the logo come out white.
					gImg.FillRectangle(new SolidBrush(Color.White), logoRect);
					gImg.DrawImage(logoImgResized, destRect);
				}
			}
		}

		private static System.Drawing.Image ResizeImage(System.Drawing.Image image, int maxWidth, int maxHeight)
		{
			int newWidth = image.Width;
			int newHeight = image.Height;

			CalculateNewSize(ref newWidth, ref newHeight, maxWidth, maxHeight);

			return new Bitmap(image, new System.Drawing.Size(newWidth, newHeight));
		}

		private static void CalculateNewSize(ref int width, ref int height, int maxWidth, int maxHeight)
		{
			// Each scale is at least 1, so images are only shrunk, never enlarged. For example,
			// 1000x200 into 590x220 gives scales 1.69 and 1; the larger one wins and the result is
			// 590x118, keeping the aspect ratio.
			double scale1 = width / (double) Math.Min(maxWidth, width);
			double scale2 = height / (double) Math.Min(maxHeight, height);

			if (scale1 < scale2)
				scale1 = scale2;
			else
				scale2 = scale1;

			width = (int) (width / scale1);
			height = (int) (height /scale2);
		}

		/// <summary>
		/// Make the specified image the page header. It becomes the first content on each page when it is added to the
		/// direct content of each page, when generating the document.
		/// </summary>
		/// <param name="img"></param>
		/// <param name="pageSize"></param>
		private void MakeImageAsPageHeader(Image img, iTextSharp.text.Rectangle pageSize)
		{
			// Fits the image to the page width; if the resulting height would exceed the page, it
			// fits to the height instead. The image's top edge is pinned to the top of the page.
			float scaledHeight = pageSize.Width / img.Width * img.Height;
			float scaledWidth = pageSize.Width;
			if (scaledHeight > pageSize.Height)
			{
				scaledHeight = pageSize.Height;
				scaledWidth = pageSize.Height / img.Height * img.Width;
			}

			HeaderImage.ScaleAbsolute(scaledWidth, scaledHeight);
			HeaderImage.SetAbsolutePosition(pageSize.GetLeft(0.0f), pageSize.GetTop(img.ScaledHeight));
		}

		public override void OnStartPage(PdfWriter writer, Document document)
		{
			writer.DirectContent.SetRgbColorFill(0, 0, 0);

			// Drawn before base content so that the background sits beneath everything else on the
			// page.
			if (HeaderImage != null)
				writer.DirectContentUnder.AddImage(HeaderImage);

			base.OnStartPage(writer, document);
		}
		
		public override void OnEndPage(PdfWriter writer, Document document)
		{
			// The page number is written as "Page N of ", followed by the shared template, which
			// later shows the total count and date.
			base.OnEndPage(writer, document);

			var pageSize = document.PageSize;

			writer.DirectContent.SetRgbColorFill(0, 68, 123);

			// show left footer page text
			var pageText = "Page " + writer.PageNumber + " of ";
			var textWidth = _font.GetWidthPoint(pageText, 8);

			writer.DirectContent.BeginText();
			writer.DirectContent.SetFontAndSize(_font, 8);

			writer.DirectContent.SetTextMatrix(pageSize.GetLeft(FooterLeftMargin), pageSize.GetBottom(FooterBottomMargin));
			writer.DirectContent.ShowText(pageText);
			writer.DirectContent.EndText();

			writer.DirectContent.AddTemplate(_template, pageSize.GetLeft(FooterLeftMargin + textWidth), pageSize.GetBottom(FooterBottomMargin));

			// show right footer page text
			if (Settings.FooterShowJalmetecLogo && _footerImage != null)
				writer.DirectContent.AddImage(_footerImage);
		
			var xTxt = _font.GetWidthPoint(Settings.FooterText, 8);

			writer.DirectContent.BeginText();
			writer.DirectContent.SetFontAndSize(_font, 8);

			// Right-aligns the footer text 25 points from the right edge, leaving room for the
			// logo width whenever the logo image exists, even if it is not shown.
			writer.DirectContent.SetTextMatrix(pageSize.GetRight(25 + xTxt + (_footerImage?.ScaledWidth ?? 0)), pageSize.GetBottom(FooterBottomMargin));
			writer.DirectContent.ShowText(Settings.FooterText);
			writer.DirectContent.EndText();


			// change the background for all other pages
			writer.DirectContent.SetRgbColorFill(0, 0, 0);

			try
			{
				// This runs after every page ends, so only page 1 uses the first-page background.
				// A failed load leaves the previous header image in place.
				HeaderImage = Image.GetInstance(Settings.BackgroundImagePgOther);
				MakeImageAsPageHeader(HeaderImage, pageSize);
			}
			catch (Exception)
			{

			}
		}

		public override void OnCloseDocument(PdfWriter writer, Document document)
		{
			base.OnCloseDocument(writer, document);

			// By the time the document closes, PageNumber is one past the last page, so
			// subtracting 1 gives the total page count.
			var pageText = (writer.PageNumber - 1).ToString() ?? "";
			if (TestDate != null)
				pageText += " - " + TestDate;

			_template.BeginText();
			_template.SetFontAndSize(_font, 8);

			_template.SetTextMatrix(0, 0);
			_template.ShowText(pageText);
			_template.EndText();
		}
	}
}
