// Stand-in for UnityEngine (engine): WWWForm, form fields for a POST, encoded as Unity does (url-encoded, or multipart/form-data once a file is added).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Collects named fields in order and encodes them anew on each read of data: as name=value
    /// pairs joined by '&amp;' while no field has a file name, otherwise as multipart parts split
    /// by a boundary fixed for the form's life; headers gives the matching Content-Type, so read
    /// both after the last field is added.
    /// </summary>
    public class WWWForm
    {
        class Field
        {
            public string Name;
            public byte[] Data;
            public string FileName;
            public string MimeType;
        }

        readonly List<Field> m_fields = new List<Field>();
        readonly string m_boundary = "----form" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new Field { Name = fieldName, Data = Encoding.UTF8.GetBytes(value ?? "") });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            m_fields.Add(new Field { Name = fieldName, Data = contents ?? new byte[0], FileName = fileName ?? "file.dat", MimeType = "application/octet-stream" });
        }

        bool IsMultipart
        {
            get { return m_fields.Exists(f => f.FileName != null); }
        }

        /// <summary>The Content-Type header the body needs.</summary>
        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = IsMultipart
                    ? "multipart/form-data; boundary=\"" + m_boundary + "\""
                    : "application/x-www-form-urlencoded";
                return result;
            }
        }

        /// <summary>The encoded body.</summary>
        public byte[] data
        {
            get
            {
                MemoryStream body = new MemoryStream();
                if (!IsMultipart)
                {
                    for (int i = 0; i < m_fields.Count; i++)
                    {
                        string pair = (i > 0 ? "&" : "") + WebUtility.UrlEncode(m_fields[i].Name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(m_fields[i].Data));
                        Write(body, pair);
                    }
                    return body.ToArray();
                }
                foreach (Field part in m_fields)
                {
                    Write(body, "--" + m_boundary + "\r\n");
                    if (part.FileName == null)
                    {
                        Write(body, "Content-Disposition: form-data; name=\"" + part.Name + "\"\r\n");
                        Write(body, "Content-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    }
                    else
                    {
                        Write(body, "Content-Disposition: form-data; name=\"" + part.Name + "\"; filename=\"" + part.FileName + "\"\r\n");
                        Write(body, "Content-Type: " + part.MimeType + "\r\n\r\n");
                    }
                    body.Write(part.Data, 0, part.Data.Length);
                    Write(body, "\r\n");
                }
                Write(body, "--" + m_boundary + "--\r\n");
                return body.ToArray();
            }
        }

        static void Write(MemoryStream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
