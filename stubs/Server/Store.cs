// Stand-in for the church's back-end and blob storage: the in-memory data, seeded from seed.json, with the app's JSON keys.
using Newtonsoft.Json;

namespace CalvaNo.Server;

/// <summary>All server state. Handlers lock the instance; tests may read it (lock it while the app runs).</summary>
public sealed class Store
{
    public List<Church> Churches { get; set; } = [];
    public List<Member> Members { get; set; } = [];
    public List<Sermon> Sermons { get; set; } = [];
    public List<SermonNotesDoc> SermonNotes { get; set; } = [];
    public List<Prayer> Prayers { get; set; } = [];
    public List<PrayerComment> PrayerComments { get; set; } = [];
    public List<Announcement> Announcements { get; set; } = [];
    public List<AnnouncementComment> AnnouncementComments { get; set; } = [];
    public List<Event> Events { get; set; } = [];
    public List<Participant> Participants { get; set; } = [];
    public List<Team> Teams { get; set; } = [];
    /// <summary>Connection cards and profile templates by church CG; member profiles by MG.</summary>
    public Dictionary<string, Connect> ConnectionCards { get; set; } = [];
    public Dictionary<string, Connect> ProfileTemplates { get; set; } = [];
    public Dictionary<string, ConnectMember> Profiles { get; set; } = [];
    public List<CardSubmission> CardSubmissions { get; set; } = [];
    public List<MailListEntry> MailList { get; set; } = [];
    public List<Email> Emails { get; set; } = [];
    /// <summary>Blob bytes by "container/name" (containers: profilepictures, announcements, churches).</summary>
    [JsonIgnore] public Dictionary<string, byte[]> Blobs { get; } = [];
    /// <summary>Last participant id handed out, and the last notes timestamp.</summary>
    public long LastId { get; set; } = 9000;
    public long LastNotesTimestamp { get; set; }

    /// <summary>A 1×1 grey JPEG, served for every seeded picture.</summary>
    public static readonly byte[] Placeholder = Convert.FromBase64String(
        "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDABALDA4MChAODQ4SERATGCgaGBYWGDEjJR0oOjM9PDkzODdASFxOQERXRTc4UG1RV19iZ2hnPk1xeXBkeFxlZ2P/wAALCAABAAEBAREA/8QAFAABAAAAAAAAAAAAAAAAAAAABv/EABQQAQAAAAAAAAAAAAAAAAAAAAD/2gAIAQEAAD8AYP/Z");
    public const string DefaultPic = "ProfPicPlaceholder.jpg";

    public static Store Load(string path)
    {
        var s = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
        var pics = new List<string> { "profilepictures/" + DefaultPic };
        pics.AddRange(s.Members.Where(m => !string.IsNullOrEmpty(m.ImgName)).Select(m => "profilepictures/" + m.ImgName));
        pics.AddRange(s.Announcements.Where(a => !string.IsNullOrEmpty(a.ImgNm)).Select(a => "announcements/" + a.ImgNm));
        pics.AddRange(s.Churches.SelectMany(c => c.Features.Select(f => f.ImgName).Append(c.LogoName))
            .Concat(s.Events.SelectMany(e => new[] { e.ImgName, e.ThumbName })).Where(n => !string.IsNullOrEmpty(n)).Select(n => "churches/" + n));
        foreach (var p in pics) s.Blobs[p] = Placeholder;
        s.LastNotesTimestamp = Math.Max(s.LastNotesTimestamp, s.SermonNotes.Select(d => d.UnixTimeStamp).DefaultIfEmpty().Max());
        s.LastId = Math.Max(s.LastId, s.Participants.Select(p => p.ID).DefaultIfEmpty().Max());
        return s;
    }

    public long NextId() => ++LastId;
    /// <summary>Seconds since the epoch, strictly increasing from one save to the next.</summary>
    public long NextNotesTimestamp() => LastNotesTimestamp = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), LastNotesTimestamp + 1);
    public Member MemberByMG(string mg) => string.IsNullOrEmpty(mg) ? null : Members.Find(m => Same(m.MG, mg));
    public Member MemberByEmail(string email) => string.IsNullOrWhiteSpace(email) ? null : Members.Find(m => Same(m.Email, email.Trim()));
    public Church ChurchByCG(string cg) => string.IsNullOrEmpty(cg) ? null : Churches.Find(c => Same(c.CG, cg));
    public static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
}

public class Church
{
    /// <summary>Code: the 1-4 character code a member types to find the church. BannedMGs: members blocked from it.</summary>
    public string CG, Code, Name, Adr1, Adr2 = "", City, St, ZIPCode, Email, GivingURL, WebSiteURL, LogoName = "";
    public double Latitude, Longitude;
    public bool ApprovePrayerRequest, HasAnnouncementComments = true, HasPrayerComments = true, IsSubscriptionExpired;
    public string BannedPhrases = "", BannedText = "";
    public List<string> BannedMGs = [];
    public List<Feature> Features = [];
}

/// <summary>FeatureID: 1 Messages, 2 PrayerRequests, 3 CCard, 4 Events, 5 Teams, 6 Website, 7 Announcements.
/// ContentType: 0 built-in page, 1 hyperlink, 2 e-mail, 3 phone (then Content holds the link, address or number).</summary>
public class Feature
{
    public int ID;
    public byte FeatureID, ContentType, DisplayOrder;
    public string Title, ImgName = "", Content = "";
}

/// <summary>The member record; also the body of Member POST (NewPW, ConfirmPW and ImgURL arrive there and are not kept).
/// AuthMethod: 0 e-mail, 1 Apple, 2 Google, 3 Facebook.</summary>
public class Member
{
    public string ID, MG, CG, FirstName, LastName, Email, Phone, ImgName, ImgURL, SpouseEmail, PW, NewPW, ConfirmPW, AppleUserID;
    public bool IsMarried, AgreedToTermsAndPrivacy, IsAdmin, IsPastor, IsStaff, IsMuted;
    public int AuthMethod;
    [JsonIgnore] public string Name => $"{FirstName} {LastName}".Trim();
}

public class SignInParams { public string Email, PW, AppleUserID, ImgUrl; public int AuthMethod; }

public class NoteFragment
{
    [JsonProperty("nOdr")] public int NoteOrder;
    [JsonProperty("fIdx")] public int FragmentIdx;
    [JsonProperty("text")] public string Text;
    [JsonProperty("cCnt")] public int CharCount;
    [JsonProperty("hasD")] public int HasData;
    [JsonProperty("fs")] public string FontStyle;
    [JsonProperty("fc")] public string FontColor;
    [JsonProperty("bgc")] public string BGColor;
    [JsonProperty("fTyp")] public string FragType;
}

/// <summary>A church's sermon template. VideoURL is served by its own endpoint.</summary>
public class Sermon
{
    public int ID, IsModified;
    public string CG, Church, Title, SubTitle, DateGiven, FirstNoteIntro, VideoURL = "";
    public long UnixTimeStamp;
    public List<NoteFragment> NoteFragments = [];
    public List<string> Tags = [];
}

public class SermonNotesDoc
{
    [JsonProperty("id")] public string ID;
    [JsonProperty("dType")] public int DocType = 101;
    [JsonProperty("cg")] public string CG;
    [JsonProperty("mg")] public string MG;
    public string Email;
    public int SermonID;
    public string Church;
    public string Title;
    public string SubTitle;
    public string DateGiven;
    public string FirstNoteIntro;
    public long UnixTimeStamp;
    public List<NoteFragment> NoteFragments = [];
    public List<string> Tags = [];
}

public class Prayer
{
    [JsonProperty("id")] public string ID;
    [JsonProperty("sub")] public string Sub;
    [JsonProperty("by")] public string By;
    [JsonProperty("byImgURL")] public string ByImgURL = "";
    [JsonProperty("dtRequested")] public DateTime DateRequested;
    [JsonProperty("dType")] public int DocType = 120;
    [JsonProperty("cg")] public string CG;
    [JsonProperty("mg")] public string MG;
    [JsonProperty("postUntil")] public DateTime PostUntil;
    [JsonProperty("description")] public string Description;
    [JsonProperty("editedDesc")] public string EditedDesciption = "";
    [JsonProperty("justStaff")] public bool JustStaff;
    /// <summary>Server-side only: false while a request submitted for approval waits.</summary>
    [JsonProperty("approved")] public bool Approved;
}

public class PrayerComment
{
    [JsonProperty("id")] public string ID;
    [JsonProperty("pID")] public string ParentID;
    [JsonProperty("dType")] public int DocType = 121;
    [JsonProperty("cg")] public string CG;
    [JsonProperty("mg")] public string MG;
    [JsonProperty("pmg")] public string PrayerMG;
    [JsonProperty("by")] public string By;
    [JsonProperty("byImgURL")] public string ByImgURL = "";
    [JsonProperty("dtCreated")] public DateTime DateCreated;
    [JsonProperty("comment")] public string Comment;
}

public class Announcement
{
    [JsonProperty("id")] public string ID;
    [JsonProperty("dType")] public int DocType = 4;
    [JsonProperty("cg")] public string CG;
    [JsonProperty("mg")] public string MG;
    [JsonProperty("by")] public string By;
    [JsonProperty("byImgNm")] public string ByImgNm = "";
    [JsonProperty("imgNm")] public string ImgNm = "";
    [JsonProperty("title")] public string Title;
    [JsonProperty("hasNotif")] public bool HasNotif;
    [JsonProperty("notif")] public string Notif = "";
    [JsonProperty("notifID")] public string NotifID = "";
    [JsonProperty("text")] public string Text;
    [JsonProperty("actionURL")] public string ActionURL = "";
    [JsonProperty("email")] public string Email = "";
    [JsonProperty("phone")] public string Phone = "";
    /// <summary>0 draft, 1 scheduled, 2 published.</summary>
    [JsonProperty("pCode")] public int PublishCode;
    [JsonProperty("dtPublished")] public DateTime DatePublished;
    [JsonProperty("postUntil")] public DateTime PostUntil;
    [JsonProperty("isPinned")] public bool IsPinned;
    [JsonProperty("pOdr")] public short PinnedOrder;
    /// <summary>A scheduled announcement whose time has come counts as published.</summary>
    public int EffectiveCode(DateTime now) => PublishCode == 1 && DatePublished <= now ? 2 : PublishCode;
}

public class AnnouncementComment
{
    [JsonProperty("id")] public string ID;
    [JsonProperty("aID")] public string AnnouncementID;
    [JsonProperty("dType")] public int DocType = 41;
    [JsonProperty("cg")] public string CG;
    [JsonProperty("mg")] public string MG;
    [JsonProperty("amg")] public string AdminMG;
    [JsonProperty("by")] public string By;
    [JsonProperty("byImgNm")] public string ByImgNm = "";
    [JsonProperty("dtCreated")] public DateTime DateCreated;
    [JsonProperty("comment")] public string Comment;
}

/// <summary>An event. ImgName and ThumbName are pictures in the churches container ("" for none).</summary>
public class Event
{
    public long ID;
    public string CG, Title, ShortDesc, Description, Location, ImgName = "", ThumbName = "", OrganizerMG;
    public DateTime Start, End;
    public bool IsAllDay;
    public int MaxAttendees;
    public short VolunteersNeeded;
    public decimal Cost;
}

public class Participant { public long ID, EventID; public string MG; public int Attendees, Volunteers; }

public class Team
{
    public string ID, CG, Name, FrequencyDesc, ShortDesc, Description, LeaderMG;
    public List<string> MemberMGs = [];
}

public class Address
{
    [JsonProperty("adr1")] public string Adr1;
    [JsonProperty("adr2")] public string Adr2;
    [JsonProperty("city")] public string City;
    [JsonProperty("st")] public string St;
    [JsonProperty("zip")] public string Zip;
}

public class Child
{
    [JsonProperty("fNm")] public string FirstName;
    [JsonProperty("lNm")] public string LastName;
    [JsonProperty("bDay")] public string Birthday;
}

/// <summary>Question item. QuestionType 1 phone, 2 address, 3 children, 6 birthday, 7 occupation; ChildCtrlType 3 check boxes, 4 radio
/// choices (items whose pid is this id); otherwise CtrlType 0 text, 1 entry, 2 editor (3 check box, 4 radio choice for child items).</summary>
public class ConnectItem
{
    [JsonProperty("id")] public string ID;
    [JsonProperty("pid")] public string ParentID = "0";
    public string Text;
    [JsonProperty("cType")] public byte CtrlType;
    [JsonProperty("qType")] public byte? QuestionType;
    [JsonProperty("childType")] public byte? ChildCtrlType;
    [JsonProperty("iL")] public byte IndentLevel;
    [JsonProperty("hasTB")] public bool HasTextBox;
    [JsonProperty("dataType")] public byte DataType;
    [JsonProperty("bValue")] public bool BoolValue;
    [JsonProperty("value")] public string Value;
    public string EnteredText;
}

public class Connect
{
    [JsonProperty("id")] public string ID;
    [JsonProperty("cData")] public List<ConnectItem> ConnectItems = [];
    [JsonProperty("address")] public Address Address = new();
    [JsonProperty("children")] public List<Child> Children = [];
    [JsonProperty("phone")] public string Phone;
    [JsonProperty("bDay")] public string BirthDay;
    [JsonProperty("job")] public string Occupation;
}

public class ConnectItemData
{
    [JsonProperty("id")] public string ID;
    [JsonProperty("bValue")] public bool BoolValue;
    [JsonProperty("value")] public string Value;
}

public class ConnectMember
{
    [JsonProperty("id")] public string ID;
    [JsonProperty("dType")] public int DocType = 102;
    [JsonProperty("cg")] public string CG;
    [JsonProperty("mg")] public string MG;
    [JsonProperty("cData")] public List<ConnectItemData> ConnectItemData = [];
    [JsonProperty("address")] public Address Address = new();
    [JsonProperty("children")] public List<Child> Children = [];
    [JsonProperty("phone")] public string Phone;
    [JsonProperty("bDay")] public string BirthDay;
    [JsonProperty("job")] public string Occupation;
}

/// <summary>Body of MemberConnectionCard.</summary>
public class ConnectEvents { public string MG; public List<ConnectEventItem> ConnectEventsData = []; }

public class ConnectEventItem { public string ConnectCardID, Value; }

/// <summary>A connection card as received; CG is worked out from the member (or from the card holding the item ids).</summary>
public class CardSubmission { public string MG, CG; public DateTime Received; public List<ConnectEventItem> Items = []; }

public class MailListEntry
{
    [JsonProperty("cName")] public string ChurchName;
    [JsonProperty("cg")] public string CG;
    [JsonProperty("fname")] public string FirstName;
    [JsonProperty("lname")] public string LastName;
    [JsonProperty("email")] public string Email = "";
}

/// <summary>An e-mail the real back-end would send. Kind is "PasswordReset" or "MailList".</summary>
public record Email(string Kind, string To, string Subject, string Body, DateTime Sent);
