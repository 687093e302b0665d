/*
 * Runs a small HTTP server on the port held in GlobalStatic and answers every handled request with
 * a JSON ApiResponseModel carrying CORS headers. Start replaces the shared static HttpListener,
 * binds it to all host names on the port and calls ReadMsg. ReadMsg dedicates one thread-pool
 * thread to accepting requests while the listener is listening and hands each request to another
 * pool thread. The handler routes on the path: ping reports success, displayqr passes a POST body
 * to DisplayQr.ExecuteCommand and reports its result, and other paths get a failure reply.
 */
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using QrDisplayAndroidFileTray.Model;
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace QrDisplayAndroidFileTray
{
    public class MyHttpListener
    {
        /// <summary>
        /// Shared by every instance; Start rebuilds both, so the listener used by Stop and by the
        /// accept loop is whichever Start created last.
        /// </summary>
        public static string[] prefixes = new string[1];   //prefixes defines the http request prefixes
        public static HttpListener _listener = new HttpListener();

        private string GetBoundary(string contentType)
        {
            string boundary = null;

            var parts = contentType.Split(';');
            foreach (var part in parts)
            {
                var trimmedPart = part.Trim();
                if (trimmedPart.StartsWith("boundary="))
                {
                    boundary = trimmedPart.Substring("boundary=".Length);
                    boundary = boundary.Trim('"');
                    break;
                }
            }
            return boundary;
        }
        /// <summary>
        /// Each call creates a fresh listener rather than restarting the old one; failures from
        /// adding the prefix or starting are shown in a message box only when showError is true,
        /// otherwise swallowed.
        /// </summary>
        public void Start(bool showError)
        {
            try
            {
                prefixes = new string[1];
                //initialize a new instance of the HttpListener class
                _listener = new HttpListener();
                prefixes[0] = "http://*:" + GlobalStatic.port + "/";  //prefix for requests coming from anywhere
                for (int i = 0; i < prefixes.Length; i++)
                {
                    // The array has one entry, so this adds that single prefix once.
                    _listener.Prefixes.Add(prefixes[0].Trim());
                }
                _listener.Start();

                //start the http server
                ReadMsg();
            }
            catch (Exception ex)
            {
                if (showError)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// Stop halts intake and Close releases the listener; once it is no longer listening, the
        /// accept loop's GetContext fails or its loop condition turns false, and the loop ends
        /// through its empty catch.
        /// </summary>
        public void Stop(bool showError)
        {
            try
            {
                _listener.Stop();
                _listener.Close();
            }
            catch (Exception ex)
            {
                if (showError)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// Queues one long-running work item that accepts requests in a loop. GetContext is
        /// evaluated as the argument of the inner QueueUserWorkItem, so the accept thread blocks
        /// there until a request arrives and then passes that context as the work item's state;
        /// handlers run in parallel while only the next GetContext waits.
        /// </summary>
        public void ReadMsg()
        {
            //create a loop:
            ThreadPool.QueueUserWorkItem(delegate ( object o)
            {
                try
                {
                    // IsListening is read from the static field on every pass, so the loop follows
                    // whatever listener that field currently holds.
                    while (_listener.IsListening)
                    {
                        //when the listener gets an http request do all the logic in a new thread that has been taken from the threadpool
                        ThreadPool.QueueUserWorkItem(delegate (object c)
                        {
                            // The state is the context handed over by the accept loop; if the cast
                            // yields null the handler returns without writing anything.
                            var context = c as HttpListenerContext;           //creates an object from the request
                            try
                            {
                                if (context == null)
                                {
                                    return;
                                }

                                string request = context.Request.Url.ToString();
                                request = request.Replace("%7E", "/").Replace("~", "/");
                                string page = new Uri(request).AbsolutePath.TrimStart('/');

                                string responseString = "";

                                //Serve 404 page
                                if (context.Request.Url.AbsolutePath.EndsWith("favicon.ico"))
                                {
                                    responseString = JsonConvert.SerializeObject(new ApiResponseModel { status = false, message = "not found" }, Formatting.Indented);
                                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                                    // ContentLength64 is set before the first write because the
                                    // length is sent with the headers; every branch keeps this
                                    // order.
                                    context.Response.ContentLength64 = buffer.Length;
                                    context.Response.ContentType = "application/json";
                                    // These three CORS headers let browser pages from any origin
                                    // call the server and send a content-type header; every branch
                                    // adds the same set except the exception reply.
                                    context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
                                    context.Response.Headers.Add("Access-Control-Allow-Headers", "access-control-allow-headers,access-control-allow-methods,access-control-allow-origin,content-type");
                                    context.Response.Headers.Add("Access-Control-Allow-Methods", "POST, GET, OPTIONS, DELETE, PUT");
                                    context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                                    //We must close the output stream.
                                    Thread.Sleep(100);
                                    context.Response.OutputStream.Close();
                                    return;
                                }
                                else if (page.ToLower().Trim() == "ping")
                                {
                                    responseString = JsonConvert.SerializeObject(new ApiResponseModel { status = true, message = "success" }, Formatting.Indented);
                                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                                    context.Response.ContentLength64 = buffer.Length;
                                    context.Response.ContentType = "application/json";
                                    context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
                                    context.Response.Headers.Add("Access-Control-Allow-Headers", "access-control-allow-headers,access-control-allow-methods,access-control-allow-origin,content-type");
                                    context.Response.Headers.Add("Access-Control-Allow-Methods", "POST, GET, OPTIONS, DELETE, PUT");
                                    context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                                    //We must close the output stream.
                                    Thread.Sleep(100);
                                    context.Response.OutputStream.Close();
                                    return;
                                }
                                else if (page.ToLower().Trim() == "displayqr")
                                {
                                    // Only POST is accepted; any other method, including an
                                    // OPTIONS preflight, gets the wrong http method reply.
                                    if (context.Request.HttpMethod == "POST")
                                    {
                                        string rawPostData = "";
                                        // The body is decoded as text with the encoding the
                                        // request declares, and the using block disposes the
                                        // reader once it has been read to the end.
                                        using (var inputStream = new System.IO.StreamReader(context.Request.InputStream, context.Request.ContentEncoding))
                                        {
                                            rawPostData = inputStream.ReadToEnd();
                                        }
                                        // An empty or whitespace-only body is rejected before
                                        // ExecuteCommand is called.
                                        if (string.IsNullOrWhiteSpace(rawPostData))
                                        {
                                            responseString = JsonConvert.SerializeObject(new ApiResponseModel { status = false, message = "null file" }, Formatting.Indented);
                                            byte[] nullBuffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                                            context.Response.ContentLength64 = nullBuffer.Length;
                                            context.Response.ContentType = "application/json";
                                            context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
                                            context.Response.Headers.Add("Access-Control-Allow-Headers", "access-control-allow-headers,access-control-allow-methods,access-control-allow-origin,content-type");
                                            context.Response.Headers.Add("Access-Control-Allow-Methods", "POST, GET, OPTIONS, DELETE, PUT");
                                            context.Response.OutputStream.Write(nullBuffer, 0, nullBuffer.Length);
                                            //We must close the output stream.
                                            Thread.Sleep(100);
                                            context.Response.OutputStream.Close();
                                            return;
                                        }
                                        // The first argument is passed as false here; the returned
                                        // text becomes the reply message, and status is true only
                                        // when it equals success in any letter case.
                                        string result = DisplayQr.ExecuteCommand(false, rawPostData);
                                        if (result.ToLower() == "success")
                                        {
                                            responseString = JsonConvert.SerializeObject(new ApiResponseModel { status = true, message = result }, Formatting.Indented);
                                        }
                                        else
                                        {
                                            responseString = JsonConvert.SerializeObject(new ApiResponseModel { status = false, message = result }, Formatting.Indented);
                                        }
                                        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                                        context.Response.ContentLength64 = buffer.Length;
                                        context.Response.ContentType = "application/json";
                                        context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
                                        context.Response.Headers.Add("Access-Control-Allow-Headers", "access-control-allow-headers,access-control-allow-methods,access-control-allow-origin,content-type");
                                        context.Response.Headers.Add("Access-Control-Allow-Methods", "POST, GET, OPTIONS, DELETE, PUT");
                                        context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                                        //We must close the output stream.
                                        Thread.Sleep(100);
                                        context.Response.OutputStream.Close();
                                        return;
                                    }
                                    else
                                    {
                                        responseString = JsonConvert.SerializeObject(new ApiResponseModel { status = false, message = "wrong http method" }, Formatting.Indented);
                                        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                                        context.Response.ContentLength64 = buffer.Length;
                                        context.Response.ContentType = "application/json";
                                        context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
                                        context.Response.Headers.Add("Access-Control-Allow-Headers", "access-control-allow-headers,access-control-allow-methods,access-control-allow-origin,content-type");
                                        context.Response.Headers.Add("Access-Control-Allow-Methods", "POST, GET, OPTIONS, DELETE, PUT");
                                        context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                                        //We must close the output stream.
                                        Thread.Sleep(100);
                                        context.Response.OutputStream.Close();
                                        return;
                                    }
                                }
                                else
                                {
                                    // Every other path, including the root, gets a failure reply
                                    // with message end.
                                    responseString = JsonConvert.SerializeObject(new ApiResponseModel { status = false, message = "end" }, Formatting.Indented);
                                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                                    context.Response.ContentLength64 = buffer.Length;
                                    context.Response.ContentType = "application/json";
                                    context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
                                    context.Response.Headers.Add("Access-Control-Allow-Headers", "access-control-allow-headers,access-control-allow-methods,access-control-allow-origin,content-type");
                                    context.Response.Headers.Add("Access-Control-Allow-Methods", "POST, GET, OPTIONS, DELETE, PUT");
                                    context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                                    //We must close the output stream.
                                    Thread.Sleep(100);
                                    context.Response.OutputStream.Close();
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    // Any exception from routing, reading the body or
                                    // ExecuteCommand lands here. The reply body is the exception
                                    // type and message as plain text, and a failure while writing
                                    // it, for example once headers were already sent, is
                                    // swallowed.
                                    if (context != null)
                                    {
                                        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(ex.GetType() + " " + ex.Message);
                                        context.Response.ContentLength64 = buffer.Length;
                                        context.Response.ContentType = "application/json";
                                        context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                                        //We must close the output stream.
                                        Thread.Sleep(100);
                                        context.Response.OutputStream.Close();
                                    }
                                }
                                catch { }
                                return;
                            }
                            finally
                            {
                                try
                                {
                                    // Runs on every exit path, so the response is closed even when
                                    // the error reply could not be written; the try keeps a
                                    // repeated close, after a branch already closed the stream,
                                    // from escaping the work item.
                                    if (context != null)
                                    {
                                        context.Response.OutputStream.Close();
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }, _listener.GetContext());
                    }
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
