// Stand-in for UnityEngine.Networking's texture request: it reads the file behind a file:// URI
// and decodes it with StbImageSharp. A file that can't be read or decoded gives a failed result
// with the failure's own message.
using System;
using System.IO;
using StbImageSharp;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            DataProcessingError
        }

        private readonly string uri;

        internal UnityWebRequest(string uri)
        {
            this.uri = uri;
        }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        internal Texture2D texture;

        /// <summary>
        /// Reads and decodes the file at once; the returned operation is already done.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            byte[] data;
            try
            {
                data = File.ReadAllBytes(new Uri(uri).LocalPath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return Fail(Result.ConnectionError, e.Message);
            }

            try
            {
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                texture = new Texture2D(image.Width, image.Height);
                result = Result.Success;
            }
            catch (Exception e)
            {
                return Fail(Result.DataProcessingError, e.Message);
            }
            return new UnityWebRequestAsyncOperation();
        }

        private UnityWebRequestAsyncOperation Fail(Result failure, string message)
        {
            result = failure;
            error = message;
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation
    {
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri);
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www) => www.texture;
    }
}
