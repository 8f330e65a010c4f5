/*
 * Renders a form as a tall PNG and offers it to other apps through a send chooser. The bitmap
 * height is estimated up front from the form's items, nested sub-form items, headlines and wrapped
 * remark lines, each line taking em times lineSpacing pixels. After the storage permission task
 * completes, drawing runs on a background task, walking the items and advancing a shared text
 * cursor. The result is written to external storage and shared through a FileProvider URI. The
 * drawing fields are shared between steps, so InitDrawing must run before any drawing.
 */
using System;
using AppCore;
using AppCore.InputForm;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using ManagementBase.Droid;
using PerpetualEngine;

namespace ManagementBase
{
	public class FormSharer
	{
		Bitmap bitmap;
		Canvas canvas;
		Paint paint;
		PointF textPosition;

		readonly Form form;
		string pngFilePath = "";

		const float fontSizeNormal = 60;
		const float fontSizeBig = 66;
		const float fontSizeSmall = 54;
		const float lineSpacing = 1.5f;
		const float em = 60;
		const int width = 3000;

		int height;

		public FormSharer(Form form)
		{
			this.form = form;
			// Example: 5 items including one sub-form of 3 items with 1 headline, no named top
			// headline and no remark give (4 + 4 + 6) × 60 × 1.5 = 1260 pixels.
			height = (int)(((form.Count - 1) + LinesForMachineElementsAndCounters() + ExtraLines()) * em * lineSpacing);
		}

		public void Share()
		{
			ShareViaNativeApis();
		}

		void ShareViaNativeApis()
		{
			// The continuation runs on the captured synchronization context, so the alert and
			// chooser are created there rather than on a pool thread.
			ExternalStoragePermission.Request().ContinueWith(CreateImageAndShare, TaskScheduler.FromCurrentSynchronizationContext());
		}

		async void CreateImageAndShare(Task<bool> hasExternalStoragePermissionBeenGranted)
		{
			// Result does not block, since the continuation starts only after the permission task
			// has completed; a refusal ends sharing without a message.
			if (!hasExternalStoragePermissionBeenGranted.Result)
			{
				return;
			}
			var progressInfo = SharedApp.Screen.ShowAlertMessage(Translate.Senden, Translate.SendPNGDotDotDot);
			try
			{
				// Drawing runs off the UI thread; only bitmap creation failures are caught and
				// shown, after the progress alert is closed.
				SendEmailWithPNG(await CreateImage());
				progressInfo.Cancel();
			}
			catch (BitmapCreationException)
			{
				progressInfo.Cancel();
				await SharedApp.Screen.ShowAlertMessage(Translate.BitmapCreationExceptionTitle, Translate.BitmapCreationExceptionMsg).Confirmed();
			}
		}

		async Task<Bitmap> CreateImage()
		{
			return await Task.Run(() =>
			{
				InitDrawing();
				DrawBackground();
				InitTextDrawing();
				DrawFormContent();
                        canvas.Save();
                        return bitmap;
			});
		}

		void InitDrawing()
		{
			try
			{
				// ARGB_8888 uses 4 bytes per pixel, so 3000 × 1260 needs about 15 MB; a failure
				// becomes BitmapCreationException, which CreateImageAndShare reports.
				bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
			}
			catch (Exception exception)
			{
				throw new BitmapCreationException("Bitmapcreation failed", exception);
			}
			canvas = new Canvas(bitmap);
			paint = new Paint(PaintFlags.AntiAlias) { Color = Color.Black };
		}

		void SendEmailWithPNG(Bitmap image)
		{
			if (SharedApp.CurrentActivity == null)
			{
				return;
			}
			SaveImageAsPngFile(image);
			// Without a saved file there is nothing to share.
			if (string.IsNullOrEmpty(pngFilePath))
			{
				return;
			}

			Intent emailIntent = new Intent(Intent.ActionSend);
			emailIntent.SetType("image/png");

			// GetUriForFile resolves the file against the provider registered under this
			// authority, giving the receiving app a content URI instead of a file path.
			var pngFileUri = FileProvider.GetUriForFile(SharedApp.CurrentActivity, SharedApp.Context.PackageName + ".fileprovider", new Java.IO.File(pngFilePath));
			emailIntent.PutExtra(Intent.ExtraStream, pngFileUri);

			SharedApp.CurrentActivity.StartActivity(Intent.CreateChooser(emailIntent, Translate.SendPNGDotDotDot));
		}

		void SaveImageAsPngFile(Bitmap image)
		{
			if (IsExternalStorageAvailable())
			{
				// The file name is fixed, so each share overwrites the previous image.
				pngFilePath = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Finished_Documentation.png");
				var stream = new FileStream(pngFilePath, FileMode.Create);
				image.Compress(Bitmap.CompressFormat.Png, 100, stream);
				stream.Close();
			}
			// Recycles the shared bitmap field, the same object passed in as image, even when
			// nothing was written.
			bitmap.Recycle();
		}

		private bool IsExternalStorageAvailable()
		{
			var externalStorageAvailable = Android.OS.Environment.ExternalStorageState.Equals("mounted");
			if (!externalStorageAvailable)
			{
				Console.WriteLine("External storage not available.");
			}
			return externalStorageAvailable;
		}

		void DrawBackground()
		{
			canvas.DrawColor(Color.White);
		}

		void InitTextDrawing()
		{
			// Drawing starts 180 px in from the left and top; each text moves the cursor down
			// before it is drawn.
			textPosition = new PointF(180, 180);
		}

		void DrawFormContent()
		{
			// Zero line breaks keep the title on the starting baseline at y = 180.
			PrepareDrawingText(fontSizeBig, true, 0);
			DrawText(form.Name, 0);

			foreach (var item in form)
			{
				if (item is Form)
				{
					var innerForm = item as Form;
					PrepareDrawingText(fontSizeNormal, false);
					DrawText(innerForm.Name, 90);
					// Name at indent 90 and summary at 1500 share one baseline.
					DrawText(innerForm.Summary, 1500);

					foreach (var subItem in innerForm)
					{
						PrepareDrawingText(fontSizeNormal, false);
						if (subItem is HeadlineItem)
						{
							// A headline adds a second line break, matching the extra line counted
							// per headline in LinesForMachineElementsAndCounters.
							PrepareDrawingText(fontSizeNormal, false);
						}
						DrawText(subItem.Name, 180);
						if (subItem is LabelItem)
						{
							DrawText(((LabelItem)subItem).Summary, 1500);
						}
					}
				}
				else if (item is LabelItem)
				{
					PrepareDrawingText(fontSizeNormal, false);
					DrawText(item.Name, 90);
					DrawText(((LabelItem)item).Summary, 1500);
				}
				else if (item is HeadlineItem)
				{
					if (!string.IsNullOrEmpty(item.Name))
					{
						PrepareDrawingText(fontSizeBig, true, lineBreaks: 2);
						DrawText(item.Name);
					}
					else
					{
						// An empty headline draws nothing but still advances one normal line.
						PrepareDrawingText(fontSizeNormal, false);
					}
				}
				else if (item is TextItem)
				{
					var splitText = SplitBemerkung();
					foreach (var textLine in splitText)
					{
						PrepareDrawingText(fontSizeSmall, false);
						// Remark lines are drawn small and without the 32-character cut, since
						// they were already wrapped at 100 characters.
						DrawText(textLine, 90, false);
					}
				}
				else if (We.Are.Debug)
				{
					throw new NotImplementedException("Missing implementation for type: " + item.GetType());
				}
			}
		}

		void PrepareDrawingText(float textSize, bool bold, int lineBreaks = 1)
		{
			// The typeface is reset to normal each time because paint is shared between calls.
			paint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Normal));
			if (bold)
			{
				paint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Bold));
			}
			paint.TextSize = textSize;
			AddLineBreak(paint.TextSize, lineBreaks);
		}

		void AddLineBreak(float fontSize, int count = 1)
		{
			// Example: one break at size 60 moves down 60 × 1.5 = 90 px; two breaks at size 66
			// move down 198 px.
			MoveTextPosition(0, count * lineSpacing * fontSize);
		}

		void DrawText(string text, float indentation = 0, bool useTextEllipsis = true)
		{
			if (useTextEllipsis)
			{
				text = text.Ellipsis(32); // 32 ist die maximale Zeichenanzahl in einer Zeile
			}
			// The indent applies only to this draw and is undone afterwards, so the cursor's X
			// returns to the left margin.
			MoveTextPosition(indentation, 0);
			canvas.DrawText(text, textPosition.X, textPosition.Y, paint);
			MoveTextPosition(-indentation, 0);
		}

		void MoveTextPosition(float diffX, float diffY)
		{
			textPosition.X += diffX;
			textPosition.Y += diffY;
		}

		int ExtraLines()
		{
			// Fixed allowances are two frame lines, one for the title and three blank lines, plus
			// one line per named headline and per wrapped remark line.
			var frame = 2;
			var übergeordneteForm = 1;
			var headlineItems = NonEmptyHeadlineItems();
			var leerzeilen = 3;
			var bemerkung = SplitBemerkung().Count;
			return frame + übergeordneteForm + headlineItems + leerzeilen + bemerkung;
		}

		int LinesForMachineElementsAndCounters()
		{
			var count = 0;
			foreach (var element in form)
			{
				if (element is Form)
				{
					// A headline in a sub-form takes a second line.
					count += (element as Form).Count + (element as Form).OfType<HeadlineItem>().Count();
				}
			}
			return count;
		}

		int NonEmptyHeadlineItems()
		{
			var count = 0;
			foreach (var element in form)
			{
				if (element is HeadlineItem && !string.IsNullOrEmpty(element.Name))
				{
					count++;
				}
			}
			return count;
		}
		List<string> SplitBemerkung()
		{
			var remarks = form.Where(i => i is TextItem).ToList();
			if (remarks.Count == 0)
			{
				return new List<string> { };
			}
			// Only the first TextItem is used, wrapped at 100 characters per line.
			return TextSplitter.SplitTextIntoLines((remarks.First() as TextItem).Value, 100);
		}

		public class BitmapCreationException : Exception
		{
			public BitmapCreationException(string message, Exception innerexception)
				: base(message, innerexception)
			{ }
		}

		public class TextSplitter
		{
			/// <summary>
			/// Greedy word wrap on single spaces: a word starts a new line when the line plus the
			/// word and a space would exceed the limit. Example with limit 10: "aaaa bbbb cccc"
			/// gives "aaaa bbbb " and "cccc". Earlier lines keep their trailing space; only the
			/// last is trimmed, and a word longer than the limit is never broken.
			/// </summary>
			public static List<string> SplitTextIntoLines(string text, int numberOfCharsPerLine)
			{
				var textLines = new List<string>();
				if (string.IsNullOrEmpty(text))
				{
					return textLines;
				}

				const char space = ' ';
				var words = text.Split(space);
				string line = String.Empty;

				foreach (string word in words)
				{
					if (line.Length + word.Length + 1 > numberOfCharsPerLine)
					{
						textLines.Add(line);
						line = word + " ";
					}
					else
					{
						line = line + word + " ";
					}
				}
				textLines.Add(line.TrimEnd(space));
				return textLines;
			}
		}
	}
}
