/*
 * Registers an email address as a lead with a marketing REST service and reads back a lead's
 * subscription flags. init must run first: it sets the service URLs and a one-shot timer that
 * marks the access token as expired. subscribe returns at once and works on a new thread. That
 * thread calls getToken, which goes on to createOrUpdate, or calls createOrUpdate directly while
 * the token is still valid. The post stores the returned lead id in the registry. isSubscribed
 * runs on the caller's thread. The shared fields (token, expiry flag, email, m_bPromo) carry state
 * from one call to the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Ionic.Zip;
using Timer = System.Timers.Timer;

namespace DorsaLia
{
    public class CMarketo
    {
        /// <summary>
        /// Set by init; supplies the registry helper used for the service URL override and the
        /// stored lead id.
        /// </summary>
        private Dashboard       m_dashboard;        

        /// <summary>
        /// JSON reply from the identity endpoint; only access_token and expires_in are read, and
        /// expires_in is a string that getToken converts to a number.
        /// </summary>
        [DataContract] public class Token
        {
            [DataMember] internal string access_token;
            [DataMember] internal string token_type;
            [DataMember] internal string expires_in;
            [DataMember] internal string scope;
        }
        /// <summary>
        /// Body of the lead POST; the DataMember attributes carry no names, so the field names
        /// themselves become the JSON keys.
        /// </summary>
        [DataContract] public class Request
        {
            [DataMember] internal string        action;
            [DataMember] internal Input[]       input;
        }

        [DataContract] public class Input
        {
            [DataMember] internal string email;
            [DataMember] internal bool unsubscribed;
            [DataMember] internal bool subscribedSSDDashboard;
            [DataMember] internal string leadSource;
        }

        /// <summary>
        /// Reply to the lead POST; success decides whether the first result's id is kept as the
        /// user id.
        /// </summary>
        [DataContract] public class Response
        {
            [DataMember] internal string        requestId;
            [DataMember] internal Result[]      result;
            [DataMember] internal bool          success;     
        }

        [DataContract] public class Result
        {
            [DataMember] internal int           id;
            [DataMember] internal string        status;
        }

        /// <summary>
        /// Reply to the single-lead GET; only the first result is read.
        /// </summary>
        [DataContract] public class LeadResponse
        {
            [DataMember] internal string requestId;
            [DataMember] internal LeadResult[] result;
            [DataMember] internal bool success;
        }

        [DataContract] public class LeadResult
        {
            [DataMember] internal int id;
            [DataMember] internal string email;
            [DataMember] internal bool unsubscribed;
            [DataMember] internal bool subscribedSSDDashboard;
        }


        private const string    m_current_email_reg     = "CurrentEmail";
        
        private string       m_identity_url             = "https://marketing-api.example/identity/";
        private string       m_rest_url                 = "https://marketing-api.example/";
        private const string m_leads_url                = "rest/v1/leads.json";
        private const string m_current_user_id_string   = @"user_id";

        private const string m_client_id             = "<CLIENT_ID>";

        private const string m_enc_key               = "<CLIENT_SECRET>";


        private const string        m_user_id_key       = "user_id";

        /// <summary>
        /// Access token pasted into every REST URL; getToken empties it at the start of each fetch,
        /// so a failed fetch leaves it empty.
        /// </summary>
        private string              m_token;        
        /// <summary>
        /// Sent as subscribedSSDDashboard in the next post.
        /// </summary>
        private bool                m_bAlerts;
        /// <summary>
        /// Copied from the unsubscribed field of the last lead read by isSubscribed and sent back
        /// as unsubscribed in the next post; true until a read succeeds.
        /// </summary>
        private bool                m_bPromo;
        private string              m_sEmail;
        private double              m_expires_in;
        /// <summary>
        /// True from init until a token arrives, and again once the expiry timer fires; while it is
        /// true, the next call fetches a new token first.
        /// </summary>
        private bool                m_is_token_expired;
        private Timer               m_token_timer;
        /// <summary>
        /// Tells getToken whether to go on to post the lead: subscribe sets it and isSubscribed
        /// clears it.
        /// </summary>
        private bool                m_bCreateOrUpdate;
        /// <summary>
        /// Zero means not yet known; getUserId then loads it from the registry.
        /// </summary>
        private Int32               m_current_user_id;
        /// <summary>
        /// Stays true from subscribe until the background work ends, by any path, so callers can
        /// poll isProcessing.
        /// </summary>
        private bool                m_is_processing;

        /// <summary>
        /// Must run before any other member, because it creates the timer that getToken starts.
        /// </summary>
        public void init(Dashboard mainForm)
        {
            m_dashboard         = mainForm;
            m_is_token_expired  = true;

            // The registry value MARKETOURL points the program at another marketing service.
            string marketo_url  = m_dashboard.getRegHelperInstance().GetValueKey("MARKETOURL");
            if (marketo_url != string.Empty)
            {
                // The override is joined to paths by plain concatenation, so it needs the trailing
                // slash the defaults have: a base B gives B + "identity/" for tokens.
                m_rest_url      = marketo_url;
                m_identity_url  = marketo_url + "identity/";
            }
            m_is_processing     = false;

            // No interval yet; getToken sets it from each token's lifetime before starting.
            // AutoReset false makes it fire once per token.
            m_token_timer               = new Timer();
            m_token_timer.AutoReset     = false;
            m_token_timer.Elapsed       += new System.Timers.ElapsedEventHandler(onTokenTimerEvent);

            m_bPromo                    = true;
            m_current_user_id           = 0;
        }

        public bool isProcessing()
        {
            return m_is_processing;
        }

        /// <summary>
        /// Fields are set before the thread starts because the worker reads them instead of taking
        /// arguments.
        /// </summary>
        public void subscribe(string sEmail, bool bAlerts)
        {
            m_bAlerts               = bAlerts;
            m_sEmail                = sEmail;
            m_bCreateOrUpdate       = true;
            m_is_processing         = true;

            if(m_is_token_expired)
            {
                // An expired token is fetched first; getToken then sees m_bCreateOrUpdate true and
                // posts the lead on this same thread.
                Thread thread = new Thread(delegate ()
                {
                    getToken();
                });

                thread.Start();
            }
            else
            {
                Thread thread = new Thread(delegate ()
                {
                    createOrUpdate();
                });

                thread.Start();
            }
        }

        /// <summary>
        /// Placeholders are replaced in getToken; the credentials travel in the query string of a
        /// plain GET.
        /// </summary>
        private string m_token_request = "<basic_url/>oauth/token?grant_type=client_credentials&client_id=<client_id/>&client_secret=<client_secret/>";
        private void getToken()
        {
            string                  request         = "";
            Token                   token           = new Token();
            HttpWebResponse         httpResponse    = null;

            m_token = "";

            try
            {
                request = m_token_request;
                request = request.Replace( "<basic_url/>",      m_identity_url );                
                request = request.Replace( "<client_id/>",      m_client_id );
                request = request.Replace( "<client_secret/>",  m_enc_key );

                var httpWebRequest                              = (HttpWebRequest)WebRequest.Create(request);

                httpWebRequest.MaximumAutomaticRedirections     = 4; 
                httpWebRequest.MaximumResponseHeadersLength     = 4; 
                
                // A failing request throws here. The catch closes any response and clears
                // m_is_processing, which ends a subscribe that failed at the token stage.
                httpResponse                                    = (HttpWebResponse) httpWebRequest.GetResponse(); 
                Stream response                                 = httpResponse.GetResponseStream();    

                var serializer                                  = new DataContractJsonSerializer( typeof ( Token ) );                
                token                                           = (Token)serializer.ReadObject( response );                
                
                httpResponse.Close();
            }
            catch ( Exception ex )
            {
                httpResponse?.Close();
                (ex as WebException)?.Response?.Close();
                m_is_processing = false;
                return;
            }

            if ( token != null )
            {
                m_token                                         = token.access_token;

                // expires_in arrives as seconds in a string; five seconds are taken off and the
                // rest is turned into milliseconds for the timer, e.g. "3600" gives (3600 - 5) *
                // 1000 = 3595000 ms, so the token is treated as expired just before the service
                // would reject it. Five seconds or less give 1 ms: the token serves this call only.
                m_expires_in                                    = Math.Max((System.Convert.ToDouble( token.expires_in ) - 5) * 1000, 1);
                m_is_token_expired                              = false;

                // Restarting the timer for each new token keeps only the latest expiry in force.
                m_token_timer.Interval = m_expires_in;
                m_token_timer.Start();

                if ( m_bCreateOrUpdate )
                {
                    createOrUpdate();
                }
            }
            else
            {
                m_token = "";
            }
        }

        private void onTokenTimerEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            m_is_token_expired              = true;
            m_token_timer.Stop();
        }
        
        /// <summary>
        /// The token goes in the query string; the lead data goes in the JSON body.
        /// </summary>
        private string m_post_request = "<basic_url/>rest/v1/leads.json?access_token=<token/>";
        private bool createOrUpdate()
        {
            bool                    success         = false;
            string                  request;
            Response                response        = new Response();
        
            // An empty address skips the request; success stays false and the method returns false
            // after clearing m_is_processing.
            if ( m_sEmail != string.Empty )
            {
                try
                {
                    request                             = m_post_request;
                    request                             = request.Replace( "<basic_url/>",  m_rest_url );
                    request                             = request.Replace( "<token/>",      m_token );
                    
                    var httpWebRequest                  = (HttpWebRequest)WebRequest.Create( request );

                    httpWebRequest.ContentType          = "application/json";
                    httpWebRequest.Method               = "POST";
                    
                    StreamWriter streamWriter           = new StreamWriter( httpWebRequest.GetRequestStream() );

                    Request     post_request            = new Request();
                    Input       input                   = new Input();

                    input.email                         = m_sEmail;                    
                    input.subscribedSSDDashboard        = m_bAlerts;
                    
                    // Fixed label sent with every lead.
                    input.leadSource                    = "SSD Dashboard";
                    input.unsubscribed                  = m_bPromo;                    

                    post_request.input                  = new Input[1] { input };
                    post_request.action                 = "createOrUpdate";

                    DataContractJsonSerializer ser      = new DataContractJsonSerializer( typeof( Request ) );
                    MemoryStream mem                    = new MemoryStream();
                    ser.WriteObject( mem, post_request );
                    // The serializer writes UTF-8 bytes into memory, which are then decoded back
                    // into a string for the request writer.
                    string json                         = Encoding.UTF8.GetString( mem.ToArray() );

                    streamWriter.Write( json );
                    streamWriter.Flush();
                    // Closing the request stream ends the body; GetResponse on the next line sends
                    // the request only after that.
                    streamWriter.Close();

                    var httpResponse                    = (HttpWebResponse)httpWebRequest.GetResponse();
                    Stream stream                       = httpResponse.GetResponseStream();
                                    
                    var serializer                      = new DataContractJsonSerializer( typeof( Response ) );
                    response                            = (Response)serializer.ReadObject( stream );

                    httpResponse.Close();
                    success                             = response.success;
                }
                catch ( Exception )
                {
                    m_is_processing = false;
                    return false;
                }
            }
            
            if ( success )
            {
                // The first result's id is kept in memory and in the registry, so getUserId can
                // return it after a restart.
                m_current_user_id = response.result[0].id;
                m_dashboard.getRegHelperInstance().SetIntValueKey(m_user_id_key, m_current_user_id);
            }

            // Reached on success, on a failed service reply and on an empty address; the catch above
            // clears the flag itself.
            m_is_processing = false;

            return success;
        }

        /// <summary>
        /// Reads the registry only while the cached id is 0; if the registry also holds 0, each
        /// later call reads it again.
        /// </summary>
        public int getUserId()
        {
            if(m_current_user_id == 0)
            {
                m_current_user_id = m_dashboard.getRegHelperInstance().GetIntValueKey(m_user_id_key);
            }

            return m_current_user_id;
        }

        private string m_get_request = "<basic_url/>rest/v1/lead/<user_id/>.json?access_token=<token/>&fields=email,subscribedSSDDashboard";
        /// <summary>
        /// Runs synchronously on the caller's thread, at most twice: the second call has retry
        /// false and returns false if it fails too.
        /// </summary>
        public bool isSubscribed(string sEmail, string sUserId, bool retry = true)
        {
            m_sEmail = sEmail;
            // Clearing the flag keeps getToken from posting a lead when it is called from here.
            m_bCreateOrUpdate = false;

            if (m_is_token_expired)
            {
                // If this fetch fails, m_token is empty and the request below still goes out; the
                // unsuccessful reply then uses the single retry.
                getToken();
            }
            
            string          request         = "";

            LeadResponse    response        = new LeadResponse();
            HttpWebResponse httpResponse    = null;

            try
            {
                request             = m_get_request;
                request             = request.Replace("<basic_url/>",   m_rest_url);
                request             = request.Replace("<user_id/>",     sUserId);
                request             = request.Replace("<token/>",       m_token);

                var httpWebRequest  = (HttpWebRequest)WebRequest.Create(request);                
                
                httpWebRequest.MaximumAutomaticRedirections = 4;
                httpWebRequest.MaximumResponseHeadersLength = 4;

                httpResponse        = (HttpWebResponse)httpWebRequest.GetResponse();
                Stream stream       = httpResponse.GetResponseStream();
                                
                var serializer      = new DataContractJsonSerializer(typeof(LeadResponse));
                response            = (LeadResponse)serializer.ReadObject(stream);

                httpResponse.Close();

                if (response.success)
                {
                    // Remembered so that the next createOrUpdate sends the lead's current
                    // unsubscribed value.
                    m_bPromo = response.result[0].unsubscribed;
                    return response.result[0].subscribedSSDDashboard;
                }
                else
                {
                    if (retry)
                    {
                        // Any unsuccessful reply is treated as a stale token: the next call
                        // fetches a new token before asking again.
                        m_is_token_expired = true;
                        return isSubscribed(sEmail, sUserId, false);
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are not retried; the lead is reported as not subscribed.
                httpResponse?.Close();
                (ex as WebException)?.Response?.Close();
                return false;
            }

            return false;
        }
    }
}
