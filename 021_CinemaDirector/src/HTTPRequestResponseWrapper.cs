/*
 * Holds one BestHTTP request and reads its state and response, returning null or an empty string
 * when the request or its response is missing.
 */
using BestHTTP;

public class HTTPRequestResponseWrapper
{
    private HTTPRequest m_Request;

    public void Dispose()
    {
        if(m_Request != null)
        {
            m_Request.Dispose();
        }
        m_Request = null;
    }

    public void Setup(HTTPRequest aResquest)
    {
        m_Request = aResquest;
    }

    public HTTPRequest Request
    {
        get { return m_Request; }
    }

    public bool IsRequestCompleted()
    {
        // Any state other than Finished, including the error and timeout states, counts as not
        // completed.
        return m_Request != null && m_Request.State == HTTPRequestStates.Finished;
    }

    public HTTPResponse Response()
    {
        return m_Request != null ? m_Request.Response : null;
    }

    public string ResponseText()
    {
        return m_Request != null && m_Request.Response != null ? m_Request.Response.DataAsText : string.Empty;
    }

    public byte[] ResponseData()
    {
        return m_Request != null && m_Request.Response != null ? m_Request.Response.Data : null;
    }
}
