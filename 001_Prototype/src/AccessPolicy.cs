/*
 * Keeps the current submission and its XML node as process-wide static fields that every caller
 * shares. The two comparison methods return false until both fields are set. After that, each
 * compares one field of the given submission against the current one. AddSubmissionItems copies
 * the current values into a request, so both fields must be set before calling it, and Reset
 * clears them again.
 */
using System.Xml;
using Prototype;

public sealed class AccessPolicy
{

    // GLOBAL OBJECTS

    public static MdLinkedSubmission CurrentSubmission;
    public static XmlNode CurrentXmlNode;

    // Methods



    public static bool IsSameFolder(MdLinkedSubmission SubmissionData)
    {
        // Both globals must be set; a null in either one yields false without comparing anything.
        if (CurrentSubmission == null || CurrentXmlNode == null)
        {
            return false;
        }
        else if(Prototype.Business.Model.Lib.PathOptions.PathEquals(CurrentSubmission.FolderPathApplication, SubmissionData.FolderPathApplication))
        {
            return true;
        }
        else
        {
            return false;
        }
        
    }

    public static bool IsSameRegCode(MdLinkedSubmission SubmissionData)
    {
        if (CurrentSubmission == null || CurrentXmlNode == null)
        {
            return false;
        }
        else if (Prototype.Business.Model.Lib.PathOptions.PathEquals(CurrentSubmission.RegCode, SubmissionData.RegCode))
        {
            return true;
        }
        else
        {
            return false;
        }

    }


    public static void AddSubmissionItems(Prototype.Business.Model.Transport.RequestGenerator RequestGenerator)
    {
        RequestGenerator.AddItem("AppID", CurrentSubmission.AppID);
        RequestGenerator.AddItem("SubmissionNum", CurrentSubmission.SubNumber);
        RequestGenerator.AddItem("AppFolderName", CurrentSubmission.AppFolderName);
        RequestGenerator.AddItem("FolderPath", CurrentSubmission.FolderPathApplication);



        // Sends the whole node markup, the element's own tags included, not only its inner
        // content.
        RequestGenerator.AddItem("Property", CurrentXmlNode.OuterXml);
    }

    public static void Reset()
    {
        CurrentXmlNode = null;
        CurrentSubmission = null;
    }

}
