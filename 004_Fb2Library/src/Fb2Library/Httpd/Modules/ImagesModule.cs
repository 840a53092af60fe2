/*
 * Serves book cover images over HTTP under /images. One route re-encodes the stored cover as JPEG,
 * and the other first scales it to a 100-pixel-wide thumbnail. Both routes block on the image
 * loading service, rethrow a faulted task's exception, and answer 404 when the task did not run to
 * completion or returned no bytes. Encoding happens inside the response's Contents callback, so
 * the captured byte buffer is decoded only when Nancy writes the body.
 */
namespace Fb2Library.Httpd.Modules
{
	using System;
	using System.IO;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	using Fb2Library.Services;

	using Nancy;

	[ExportNancyModule(typeof(ImagesModule))]
    public class ImagesModule : NancyModule
    {
		public ImagesModule(IImageLoadingService loadingService) : base("/images")
		{
			Get["/coverpage/(?<bookId>[\\d]{1,10})"] = x =>
			{
				// Ten-digit ids above 2147483647 still match the route pattern but make
				// Convert.ToInt32 throw an OverflowException.
				int bookId = Convert.ToInt32((string)x["bookId"]);
				var task = loadingService.GetBookCoverpage(LoadingPriority.IndividualBook, bookId);

				task.Wait();
				if (task.IsFaulted && task.Exception != null) throw task.Exception;

				if (task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
				{
					var buffer = task.Result;
					if (task.Result != null)
					{
						return new Response
							   {
									ContentType = "image/jpeg",
									Contents = (rs) =>
												 {
													 using (MemoryStream memoryStream = new MemoryStream(buffer, false))
													 {
														 var frame = BitmapFrame.Create(memoryStream);

														 var encoder = new JpegBitmapEncoder();
														 // The cover is re-encoded at JPEG quality 85
														 // whatever its stored format, so the body matches
														 // the image/jpeg content type.
														 encoder.QualityLevel = 85;
														 encoder.Frames.Add(frame);
														 encoder.Save(rs);
													 }
												 }
							   };
					}
				}

				return HttpStatusCode.NotFound;
			};

			Get["/coverpage/(?<bookId>[\\d]{1,10})/thumbnail"] = x =>
			{
				int bookId = Convert.ToInt32((string)x["bookId"]);
				var task = loadingService.GetBookCoverpage(LoadingPriority.IndividualBook, bookId);

				task.Wait();
				if (task.IsFaulted && task.Exception != null) throw task.Exception;

				if (task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
				{
					var buffer = task.Result;
					if (task.Result != null)
					{
						return new Response
						{
							ContentType = "image/jpeg",
							Contents = (rs) =>
										 {
											 using (MemoryStream memoryStream = new MemoryStream(buffer, false))
											 {
												 var originalFrame = BitmapFrame.Create(memoryStream);

												 // resize
												 const int thumbnailMaxWidth = 100;
												 int thumbnailWidth = thumbnailMaxWidth;
												 // Width is fixed at 100 and height keeps the aspect
												 // ratio: a 400x600 cover gives 100/400*600 = 150,
												 // and narrower covers are enlarged.
												 int thumbnailHeight = (int)((double)thumbnailWidth / (double)originalFrame.PixelWidth * originalFrame.PixelHeight);

												 TransformedBitmap resizedFrame = new TransformedBitmap(
													 originalFrame,
													 new ScaleTransform(
														(double)thumbnailWidth / (double)originalFrame.PixelWidth,
														(double)thumbnailHeight / (double)originalFrame.PixelHeight,
														0.0, 0.0));
												 // The encoder's frame list takes BitmapFrame
												 // objects, so the scaled bitmap is wrapped again
												 // before encoding.
												 var frame = BitmapFrame.Create(resizedFrame);

												 var encoder = new JpegBitmapEncoder();
												 encoder.QualityLevel = 85;
												 encoder.Frames.Add(frame);
												 encoder.Save(rs);
											 }
										 }
							};
					}
				}

				return HttpStatusCode.NotFound;
			};
		}
    }
}
