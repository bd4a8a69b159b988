// Stands in for the Facebook SDK's FBResult and the plug-in's FBAppRequestResult.
// Plain stand-ins: results of the SPFacebook stand-in's sign-in and app requests.
using System.Collections.Generic;

public class FBResult
{
    public FBResult(string error)
    {
        Error = error;
    }

    public string Error { get; private set; }
}

public class FBAppRequestResult
{
    public FBAppRequestResult(FBResult result, List<string> recipients)
    {
        Result = result;
        Recipients = recipients;
    }

    public FBResult Result { get; private set; }

    public List<string> Recipients { get; private set; }

    public bool IsSucceeded
    {
        get { return Result.Error == null; }
    }
}
