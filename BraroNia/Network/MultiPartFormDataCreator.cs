using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BraroNia.Network
{
    /// <summary>
    /// Builds a multipart/form-data body as UTF-8 bytes.
    /// </summary>
    internal static class MultiPartFormDataCreator
    {
        public static string CreateFormDataBoundary()
        {
            // A new GUID per request makes the boundary unlikely to appear inside a value.
            return string.Format("----------{0:N}", Guid.NewGuid());
        }

        public static byte[] CreateFormData(Dictionary<string, string> postParameters, string boundary)
        { 
            Stream formDataStream = new MemoryStream();
            bool needsCRLF = false;

            foreach (var param in postParameters)
            {
                // Add a CRLF to allow multiple parameters to be added.
                // Skip it on the first parameter, add it to subsequent parameters.
                if (needsCRLF)
                    formDataStream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));

                needsCRLF = true;

                // Keys and values are not escaped, so a value containing the boundary line would
                // break the body.
                string postData = string.Format(
                    "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
                    boundary,
                    param.Key,
                    param.Value);
                formDataStream.Write(encoding.GetBytes(postData), 0, encoding.GetByteCount(postData));
            }

            // Add the end of the request.
            var footer = "\r\n--" + boundary + "--\r\n";
            formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));

            // Dump the Stream into a byte[]
            formDataStream.Position = 0;
            var formData = new byte[formDataStream.Length];
            // Reading once is enough because a MemoryStream returns all requested bytes.
            formDataStream.Read(formData, 0, formData.Length);
            formDataStream.Close();
            return formData;
        }

        static readonly Encoding encoding = Encoding.UTF8;
    }
}
