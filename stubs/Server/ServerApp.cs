// Stand-in for the church's back-end and blob storage: every endpoint the app calls, answered from the in-memory Store.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;

namespace CalvaNo.Server;

public static class ServerApp
{
    /// <summary>The store of a given app.</summary>
    public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();

    /// <summary>The address the app listens on, e.g. "http://127.0.0.1:40123" (after StartAsync or Run).</summary>
    public static string BaseUrl(WebApplication app) => app.Urls.First();

    /// <summary>Args: --urls http://127.0.0.1:PORT (loopback only; port 0 picks a free one).</summary>
    public static WebApplication Build(string[] args)
    {
        var b = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var urls = b.Configuration["urls"] ?? "http://127.0.0.1:5080";
        foreach (var u in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            var host = new Uri(u.Replace("*", "any").Replace("+", "any")).Host;
            if (host != "localhost" && !(IPAddress.TryParse(host.Trim('[', ']'), out var ip) && IPAddress.IsLoopback(ip)))
                throw new ArgumentException($"The stand-in server binds to loopback only, not {u}");
        }
        b.WebHost.UseUrls(urls);
        b.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
        var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        b.Services.AddSingleton(store);
        var app = b.Build();
        Map(app, store);
        return app;
    }

    /// <summary>Builds and starts a server on a free loopback port; stop it with StopAsync/DisposeAsync.</summary>
    public static async Task<WebApplication> StartAsync()
    {
        var app = Build(["--urls", "http://127.0.0.1:0"]);
        await app.StartAsync();
        return app;
    }

    // ---- helpers ----
    static string Q(HttpContext c, string k) => c.Request.Query[k].ToString();
    static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";
    static string Abs(HttpContext c, string url) => string.IsNullOrEmpty(url) ? "" : url.StartsWith('/') ? Base(c) + url : url;
    static string PicURL(HttpContext c, string name) => string.IsNullOrEmpty(name) ? "" : $"{Base(c)}/blobs/profilepictures/{name}";
    static string ChurchImg(HttpContext c, string name) => string.IsNullOrEmpty(name) ? "" : $"{Base(c)}/blobs/churches/{name}";
    static IResult Json(object o) => Results.Text(JsonConvert.SerializeObject(o), "application/json; charset=utf-8");
    static IResult Done() => Results.Ok();
    static IResult Fail(int code, string msg) => new Failure(code, msg);
    static int SermonNo(string docId) => int.TryParse(docId?[(docId.LastIndexOf('_') + 1)..], out var n) ? n : -1;
    static string NewId() => Guid.NewGuid().ToString();

    /// <summary>Non-2xx answer whose reason phrase and plain-text body are both the readable message.</summary>
    sealed record Failure(int Code, string Msg) : IResult
    {
        public Task ExecuteAsync(HttpContext c)
        {
            c.Response.StatusCode = Code;
            c.Features.Get<IHttpResponseFeature>()!.ReasonPhrase = new string(Msg.Select(ch => ch is >= ' ' and <= '~' ? ch : '?').ToArray());
            c.Response.ContentType = "text/plain; charset=utf-8";
            return c.Response.WriteAsync(Msg);
        }
    }

    static readonly byte[] SasKey = Encoding.UTF8.GetBytes("calvano-stand-in-blob-key");
    /// <summary>
    /// The signature is an HMAC over only the container, the blob name and the expiry, made with
    /// this server's fixed key. An Azure Storage service SAS is instead signed with the account key
    /// over a longer string-to-sign that also covers the permissions, start time, resource and
    /// version. So URLs signed here and URLs signed by Azure are not accepted by each other.
    /// </summary>
    static string Sign(string container, string name, string se) =>
        Convert.ToBase64String(HMACSHA256.HashData(SasKey, Encoding.UTF8.GetBytes($"{container}/{name}\n{se}")));

    /// <summary>A quoted, unescaped SAS URL to this server's own blob path, as the real back-end returns it.</summary>
    static IResult Sas(HttpContext c, string container)
    {
        var name = Q(c, "imgNm");
        if (name.Length == 0 || name.Contains('/')) return Fail(400, "imgNm is required");
        var se = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ");
        var url = $"{Base(c)}/blobs/{container}/{name}?sv=2018-03-28&sr=b&sp=rcwd&se={Uri.EscapeDataString(se)}&sig={Uri.EscapeDataString(Sign(container, name, se))}";
        return Results.Text("\"" + url + "\"", "application/json; charset=utf-8");
    }

    static string Clean(string s) => string.IsNullOrEmpty(s) ? "" : s.Trim();
    static bool Eq(string a, string b) => Store.Same(a, b);

    static void Map(WebApplication app, Store s)
    {
        void Get(string p, Func<HttpContext, IResult> h) => app.MapGet(p, (HttpContext c) => { lock (s) return h(c); });
        void Del(string p, Func<HttpContext, IResult> h) => app.MapDelete(p, (HttpContext c) => { lock (s) return h(c); });
        void Post<T>(string p, Func<HttpContext, T, IResult> h) => app.MapPost(p, async (HttpContext c) =>
        {
            T body;
            try { body = JsonConvert.DeserializeObject<T>(await new StreamReader(c.Request.Body).ReadToEndAsync()); }
            catch (JsonException e) { return Fail(400, "Unreadable request body: " + e.Message.Split('\n')[0]); }
            if (body == null) return Fail(400, "A request body is required");
            lock (s) return h(c, body);
        });
        var now = () => DateTime.Now;

        // ---- blobs: PUT 201, DELETE 202, GET the bytes; the SAS query is checked, extra keys ignored ----
        bool SasOk(HttpContext c, string container, string name, char perm)
        {
            var se = Q(c, "se");
            return Q(c, "sp").Contains(perm) && DateTimeOffset.TryParse(se, out var exp) && exp > DateTimeOffset.UtcNow
                && Q(c, "sig") == Sign(container, name, se);
        }
        // Reads need no SAS in this stub. In Azure Storage, a read with no credentials works only
        // on a container set for public access.
        app.MapGet("/blobs/{container}/{name}", (string container, string name) =>
        {
            lock (s)
                return s.Blobs.TryGetValue($"{container}/{name}", out var bytes)
                    ? Results.Bytes(bytes, Path.GetExtension(name).ToLowerInvariant() switch { ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", _ => "application/octet-stream" })
                    : Fail(404, "The specified blob does not exist.");
        });
        // The body is stored as sent, and the x-ms-blob-type header is not checked, although Azure
        // Storage's Put Blob requires it. The upload's content type is not kept either, so the GET
        // route derives one from the file extension instead of returning what was uploaded.
        app.MapPut("/blobs/{container}/{name}", async (HttpContext c, string container, string name) =>
        {
            // The 403 comes with a plain-text body, whereas Azure Storage answers an
            // authentication failure with an XML error document whose code is
            // AuthenticationFailed.
            if (!SasOk(c, container, name, 'w')) return Fail(403, "Server failed to authenticate the request.");
            using var ms = new MemoryStream();
            await c.Request.Body.CopyToAsync(ms);
            lock (s) s.Blobs[$"{container}/{name}"] = ms.ToArray();
            return Results.StatusCode(201);
        });
        app.MapDelete("/blobs/{container}/{name}", (HttpContext c, string container, string name) =>
        {
            if (!SasOk(c, container, name, 'd')) return Fail(403, "Server failed to authenticate the request.");
            lock (s) return s.Blobs.Remove($"{container}/{name}") ? Results.StatusCode(202) : Fail(404, "The specified blob does not exist.");
        });

        // ---- announcements ----
        object AnnMenuItem(Announcement a) => new { a.ID, a.By, a.ByImgNm, a.ImgNm, a.Title, PublishCode = a.EffectiveCode(now()), a.DatePublished };
        Get("/api/Announcements/Published", c => Json(s.Announcements
            .Where(a => Eq(a.CG, Q(c, "cg")) && a.EffectiveCode(now()) == 2 && a.DatePublished <= now() && a.PostUntil >= now())
            .OrderByDescending(a => a.IsPinned).ThenBy(a => a.IsPinned ? a.PinnedOrder : 0).ThenByDescending(a => a.DatePublished).Select(AnnMenuItem)));
        Get("/api/Announcements/Announcements", c => Json(s.Announcements.Where(a => Eq(a.CG, Q(c, "cg")))
            .OrderBy(a => a.EffectiveCode(now())).ThenByDescending(a => a.IsPinned).ThenBy(a => a.PinnedOrder).ThenByDescending(a => a.DatePublished).Select(AnnMenuItem)));
        Get("/api/Announcements/Announcement", c => s.Announcements.Find(a => a.ID == Q(c, "id") && Eq(a.CG, Q(c, "cg"))) is { } a
            ? Json(a) : Fail(404, "That announcement no longer exists."));
        Post<Announcement>("/api/Announcements/Announcement", (c, a) =>
        {
            if (string.IsNullOrEmpty(a.CG)) return Fail(400, "The announcement has no church.");
            a.ID = string.IsNullOrEmpty(a.ID) ? NewId() : a.ID;
            if (a.PublishCode == 2 && a.DatePublished == default) a.DatePublished = now();
            if (a.PostUntil == default) a.PostUntil = now().AddDays(30);
            a.ImgNm ??= "";
            s.Announcements.RemoveAll(x => x.ID == a.ID);
            s.Announcements.Add(a);
            if (a.EffectiveCode(now()) == 2 && a.HasNotif && !string.IsNullOrEmpty(a.Notif))
                Console.WriteLine($"[push] cg={a.CG}: {a.Notif}");
            return Json(a.ID);
        });
        Del("/api/Announcements/Announcement", c =>
        {
            var id = Q(c, "id");
            s.Announcements.RemoveAll(a => a.ID == id && Eq(a.CG, Q(c, "cg")));
            if (Eq(Q(c, "hasComments"), "true")) s.AnnouncementComments.RemoveAll(x => x.AnnouncementID == id);
            if (Q(c, "imgNm") is { Length: > 0 } img) s.Blobs.Remove("announcements/" + img);
            return Done();
        });
        Get("/api/Announcements/Comments", c => Json(s.AnnouncementComments.Where(x => x.AnnouncementID == Q(c, "id")).OrderByDescending(x => x.DateCreated)));
        Post<AnnouncementComment>("/api/Announcements/Comment", (c, x) =>
        {
            if (!string.IsNullOrEmpty(x.ID))
            {
                var old = s.AnnouncementComments.Find(o => o.ID == x.ID);
                if (old == null) return Fail(404, "That comment no longer exists.");
                (old.Comment, old.DateCreated) = (x.Comment, now());
                return Json(old.ID);
            }
            if (s.Announcements.All(a => a.ID != x.AnnouncementID)) return Fail(404, "That announcement no longer exists.");
            (x.ID, x.DateCreated) = (NewId(), x.DateCreated == default ? now() : x.DateCreated);
            s.AnnouncementComments.Add(x);
            return Json(x.ID);
        });
        Del("/api/Announcements/Comment", c => { s.AnnouncementComments.RemoveAll(x => x.ID == Q(c, "id")); return Done(); });
        Get("/api/Announcements/ImgBlobSasUri", c => Sas(c, "announcements"));

        // ---- connection card and profile ----
        Get("/api/Connect/ConnectionCard", c => Json(s.ConnectionCards.GetValueOrDefault(Q(c, "cg"))));
        Post<ConnectEvents>("/api/Connect/MemberConnectionCard", (c, e) =>
        {
            var ids = e.ConnectEventsData.Select(i => i.ConnectCardID).ToHashSet();
            var cg = s.MemberByMG(e.MG)?.CG ?? s.ConnectionCards.FirstOrDefault(k => k.Value.ConnectItems.Any(i => ids.Contains(i.ID))).Key;
            s.CardSubmissions.Add(new CardSubmission { MG = e.MG, CG = cg, Received = now(), Items = e.ConnectEventsData });
            Console.WriteLine($"[connection card] mg={e.MG} cg={cg}: {string.Join(", ", e.ConnectEventsData.Select(i => $"{i.ConnectCardID}={i.Value}"))}");
            return Done();
        });
        Get("/api/Connect/Profile", c => Json(s.ProfileTemplates.GetValueOrDefault(Q(c, "cg")) ?? new Connect { ID = Q(c, "cg") + "_Profile" }));
        Get("/api/Connect/MemberProfile", c => Json(s.Profiles.GetValueOrDefault(Q(c, "mg"))));
        Post<ConnectMember>("/api/Connect/MemberProfile", (c, m) =>
        {
            if (string.IsNullOrEmpty(m.MG)) return Fail(400, "The profile has no member.");
            m.ID = m.MG + "_Profile";
            s.Profiles[m.MG] = m;
            return Done();
        });

        // ---- churches ----
        Get("/api/Churches/ChurchSyncV2", c =>
        {
            string code = Clean(Q(c, "code")), cg = Q(c, "cg"), mg = Q(c, "mg");
            var ch = code.Length > 0 ? s.Churches.Find(x => Eq(x.Code, code)) : cg.Length > 0 ? s.ChurchByCG(cg) : s.ChurchByCG(s.MemberByMG(mg)?.CG);
            return ch == null ? Json(null) : Json(new
            {
                ch.CG, ch.Name, HasNewChurchData = true, HasNewFeatureData = true, HasNewBannedText = true,
                IsMemberBanned = mg.Length > 0 && ch.BannedMGs.Any(x => Eq(x, mg)),
                LogoName = ch.LogoName ?? "", LogoBaseURL = Base(c) + "/blobs/churches/", FeatureImgsBaseURL = Base(c) + "/blobs/churches/",
                ch.ApprovePrayerRequest, ch.HasAnnouncementComments, ch.HasPrayerComments, ch.IsSubscriptionExpired, ch.BannedPhrases, ch.BannedText,
                Features = ch.Features.OrderBy(f => f.DisplayOrder)
            });
        });
        Post<ChurchSearch>("/api/Churches/ChurchesV2", (c, p) =>
        {
            var found = p.SearchType == "1"
                ? s.Churches.Where(x => x.ZIPCode == Clean(p.ZIPCode)).Select(x => (x, d: 0.0))
                : s.Churches.Select(x => (x, d: Miles((double)p.Latitude, (double)p.Longitude, x.Latitude, x.Longitude)))
                    .Where(t => t.d <= (p.Miles > 0 ? p.Miles : 50)).OrderBy(t => t.d);
            var list = found.Select(t => new
            {
                t.x.CG, t.x.Name, t.x.Adr1, t.x.Adr2, City = $"{t.x.City}, {t.x.St} {t.x.ZIPCode}", LogoURL = ChurchImg(c, t.x.LogoName),
                t.x.Email, t.x.GivingURL, t.x.WebSiteURL, Miles = Math.Round((decimal)t.d, 2)
            }).ToList();
            // no church found: null, which the app's ZIP search takes for "none"
            return Json(list.Count > 0 ? list : null);
        });

        // ---- events ----
        string D(DateTime d, string f) => d.ToString(f, System.Globalization.CultureInfo.InvariantCulture);
        string StartEnd(Event e) => e.IsAllDay
            ? D(e.Start, "ddd M/d/yyyy") + (e.End.Date > e.Start.Date ? " - " + D(e.End, "ddd M/d/yyyy") : "") + " (all day)"
            : D(e.Start, "ddd M/d/yyyy h:mm tt") + " - " + D(e.End, e.End.Date == e.Start.Date ? "h:mm tt" : "ddd M/d/yyyy h:mm tt");
        Participant Registration(long eventId, string mg) => s.Participants.Find(p => p.EventID == eventId && Eq(p.MG, mg));
        Get("/api/Schedule/MemberEvents", c =>
        {
            var m = s.MemberByMG(Q(c, "mg"));
            return Json(m == null ? [] : s.Events.Where(e => Eq(e.CG, m.CG)).OrderBy(e => e.Start).Select(e => new
            {
                e.ID, e.Title, e.ShortDesc, EventStartEnd = StartEnd(e), EventThumbNailImgURL = ChurchImg(c, e.ThumbName),
                IsAttending = Registration(e.ID, m.MG) != null
            }));
        });
        Get("/api/Schedule/EventDetails", c =>
        {
            if (!long.TryParse(Q(c, "id"), out var id) || s.Events.Find(x => x.ID == id) is not { } e) return Fail(404, "That event no longer exists.");
            var mine = Registration(id, Q(c, "mg"));
            var all = s.Participants.Where(p => p.EventID == id).ToList();
            var org = s.MemberByMG(e.OrganizerMG);
            return Json(new
            {
                e.ID, e.Title, e.ShortDesc, EventStartEnd = StartEnd(e), EventThumbNailImgURL = ChurchImg(c, e.ThumbName), IsAttending = mine != null,
                e.Description, e.Location, EventImgURL = ChurchImg(c, e.ImgName), e.IsAllDay, e.MaxAttendees, TotalAttendees = all.Sum(p => p.Attendees),
                e.VolunteersNeeded, TotalVolunteers = (short)all.Sum(p => p.Volunteers), e.Cost,
                Organizer = org?.Name ?? "", OrganizerEmail = org?.Email ?? "", OrganizerImgURL = PicURL(c, org?.ImgName),
                ScheduledEventParticipantID = mine?.ID ?? 0,
                AttendeesCnt = mine is { Attendees: > 0 } ? mine.Attendees.ToString() : "",
                VolunteersCnt = mine is { Volunteers: > 0 } ? mine.Volunteers.ToString() : ""
            });
        });
        Post<Attendance>("/api/Schedule/AttendEvent", (c, a) =>
        {
            int.TryParse(a.Item4, out var att); int.TryParse(a.Item5, out var vol);
            var p = (a.Item1 > 0 ? s.Participants.Find(x => x.ID == a.Item1) : null) ?? Registration(a.Item2, a.Item3);
            if (att <= 0 && vol <= 0)
            {
                if (p != null) s.Participants.Remove(p);
                return Json(0L);
            }
            if (s.Events.All(e => e.ID != a.Item2)) return Fail(404, "That event no longer exists.");
            if (p == null) s.Participants.Add(p = new Participant { ID = s.NextId(), EventID = a.Item2, MG = a.Item3 });
            (p.Attendees, p.Volunteers) = (Math.Max(att, 0), Math.Max(vol, 0));
            return Json(p.ID);
        });

        // ---- teams ----
        Get("/api/Teams/Member", c =>
        {
            var m = s.MemberByMG(Q(c, "mg"));
            return Json(m == null ? [] : s.Teams.Where(t => Eq(t.CG, m.CG)).Select(t => new
            {
                t.ID, t.Name, IsMember = t.MemberMGs.Any(x => Eq(x, m.MG)), t.FrequencyDesc, t.ShortDesc
            }));
        });
        Get("/api/Teams/Team", c =>
        {
            if (s.Teams.Find(t => t.ID == Q(c, "id")) is not { } t) return Fail(404, "That team no longer exists.");
            var lead = s.MemberByMG(t.LeaderMG);
            return Json(new
            {
                t.Name, t.FrequencyDesc, t.Description, TeamLeader = lead?.Name ?? "", TeamLeaderEmail = lead?.Email ?? "", TeamLeaderImgURL = PicURL(c, lead?.ImgName)
            });
        });
        Post<IdMg>("/api/Teams/TeamMember", (c, b) =>
        {
            if (s.Teams.Find(t => t.ID == b.id) is not { } t) return Fail(404, "That team no longer exists.");
            if (t.MemberMGs.RemoveAll(x => Eq(x, b.mg)) == 0) t.MemberMGs.Add(b.mg);
            return Done();
        });

        // ---- members ----
        object ClientMember(HttpContext c, Member m) => new
        {
            m.MG, m.CG, m.FirstName, m.LastName, m.Email, m.Phone, m.ImgName, ImgURL = PicURL(c, m.ImgName), m.IsMarried, m.SpouseEmail,
            m.AgreedToTermsAndPrivacy, m.AuthMethod, m.PW, NewPW = (string)null, ConfirmPW = (string)null, m.AppleUserID
        };
        Post<MailListEntry>("/api/Members/MailList", (c, e) =>
        {
            s.MailList.Add(e);
            var mail = new Email("MailList", e.Email, $"Welcome to the {e.ChurchName} mailing list",
                $"Hi {e.FirstName} {e.LastName}, you are now on the mailing list of {e.ChurchName} ({e.CG}).", now());
            s.Emails.Add(mail);
            Console.WriteLine($"[e-mail] to {mail.To}: {mail.Subject}");
            return Done();
        });
        Get("/api/Members/EmailExists", c => Json(s.MemberByEmail(Q(c, "email")) != null));
        Get("/api/Members/ForgotPW", c =>
        {
            if (s.MemberByEmail(Q(c, "email")) is not { } m) return Fail(404, "No account uses that e-mail address");
            var mail = new Email("PasswordReset", m.Email, "Reset your password",
                $"Open {Base(c)}/reset-password?token={NewId()} to choose a new password.", now());
            s.Emails.Add(mail);
            Console.WriteLine($"[e-mail] to {mail.To}: {mail.Subject}: {mail.Body}");
            return Done();
        });
        Get("/api/Members/AppleEmail", c => Json(s.Members.Find(m => m.AppleUserID is { Length: > 0 } id && id == Q(c, "appleUserID"))?.Email ?? ""));
        Get("/api/Members/MemberStats", c =>
        {
            var m = s.MemberByMG(Q(c, "mg"));
            return Json(new
            {
                IsAdmin = m?.IsAdmin ?? false, IsPastor = m?.IsPastor ?? false, IsStaff = m?.IsStaff ?? false, IsMuted = m?.IsMuted ?? false,
                TeamLeaderIDs = m == null ? "" : string.Join(",", s.Teams.Where(t => Eq(t.LeaderMG, m.MG)).Select(t => t.ID)),
                EventLeaderIDs = m == null ? "" : string.Join(",", s.Events.Where(e => Eq(e.OrganizerMG, m.MG)).Select(e => e.ID))
            });
        });
        Post<SignInParams>("/api/Members/SignInMobile", (c, p) =>
        {
            var m = (p.AuthMethod == 1 && !string.IsNullOrEmpty(p.AppleUserID) ? s.Members.Find(x => x.AppleUserID == p.AppleUserID) : null)
                ?? s.MemberByEmail(p.Email);
            if (m == null) return Fail(404, "No account uses that e-mail address. Please create an account.");
            if (p.AuthMethod == 0 && (string.IsNullOrEmpty(p.PW) || p.PW != m.PW)) return Fail(401, "The e-mail address or password is incorrect.");
            if (p.AuthMethod == 1 && string.IsNullOrEmpty(m.AppleUserID)) m.AppleUserID = p.AppleUserID;
            return Json(ClientMember(c, m));
        });
        Post<Member>("/api/Members/Member", (c, b) =>
        {
            var m = s.MemberByMG(b.MG);
            if (m == null)
            {
                if (!string.IsNullOrEmpty(b.MG)) return Fail(404, "That account no longer exists.");
                if (string.IsNullOrWhiteSpace(b.Email)) return Fail(400, "An e-mail address is required.");
                if (s.MemberByEmail(b.Email) != null) return Fail(409, "An account already uses that e-mail address.");
                m = new Member { ID = (1001 + s.Members.Count).ToString(), MG = NewId(), Email = b.Email.Trim(), PW = b.PW, ImgName = Store.DefaultPic };
                s.Members.Add(m);
                Console.WriteLine($"[member] new account {m.Email} mg={m.MG}");
            }
            else if (!string.IsNullOrWhiteSpace(b.Email) && !Eq(b.Email.Trim(), m.Email))
            {
                if (s.MemberByEmail(b.Email) != null) return Fail(409, "An account already uses that e-mail address.");
                m.Email = b.Email.Trim();
            }
            // A new password takes only with the member's current one and a matching confirmation.
            if (!string.IsNullOrEmpty(b.NewPW) && b.PW == m.PW && b.ConfirmPW == b.NewPW) m.PW = b.NewPW;
            (m.FirstName, m.LastName, m.Phone, m.IsMarried, m.SpouseEmail, m.AuthMethod) = (b.FirstName, b.LastName, b.Phone, b.IsMarried, b.SpouseEmail, b.AuthMethod);
            m.AgreedToTermsAndPrivacy |= b.AgreedToTermsAndPrivacy;
            if (!string.IsNullOrEmpty(b.CG)) m.CG = b.CG;
            if (!string.IsNullOrEmpty(b.ImgName)) m.ImgName = b.ImgName;
            if (!string.IsNullOrEmpty(b.AppleUserID)) m.AppleUserID = b.AppleUserID;
            return Json(new { m.ID, m.MG });
        });
        Get("/api/Members/ImgBlobSasUri", c => Sas(c, "profilepictures"));
        Post<MgImg>("/api/Members/Image", (c, b) =>
        {
            if (s.MemberByMG(b.mg) is not { } m) return Fail(404, "That account no longer exists.");
            m.ImgName = b.imgName;
            return Done();
        });

        // ---- prayer requests ----
        Get("/api/PrayerRequests/Member", c => Json(s.Prayers
            .Where(p => Eq(p.CG, Q(c, "cg")) && p.Approved && !p.JustStaff && p.PostUntil >= now()).OrderByDescending(p => p.DateRequested)
            .Select(p => new { id = p.ID, sub = p.Sub, by = p.By, byImgURL = Abs(c, p.ByImgURL), dtRequested = p.DateRequested })));
        Get("/api/PrayerRequests/PrayerRequest", c =>
        {
            if (s.Prayers.Find(p => p.ID == Q(c, "id")) is not { } p) return Fail(404, "That prayer request no longer exists.");
            var j = Newtonsoft.Json.Linq.JObject.FromObject(p);
            j["byImgURL"] = Abs(c, p.ByImgURL);
            return Json(j);
        });
        IResult AddPrayer(Prayer p, bool approved)
        {
            if (string.IsNullOrEmpty(p.CG)) return Fail(400, "The prayer request has no church.");
            p.ID = string.IsNullOrEmpty(p.ID) ? NewId() : p.ID;
            p.Approved = approved;
            if (p.DateRequested == default) p.DateRequested = now();
            if (p.PostUntil == default) p.PostUntil = p.DateRequested.AddDays(30);
            s.Prayers.RemoveAll(x => x.ID == p.ID);
            s.Prayers.Add(p);
            return Json(p.ID);
        }
        Post<Prayer>("/api/PrayerRequests/NewPrayerRequest", (c, p) => AddPrayer(p, true));
        Post<Prayer>("/api/PrayerRequests/PrayerRequest", (c, p) => AddPrayer(p, false));
        Get("/api/PrayerRequests/Comments", c => Json(s.PrayerComments.Where(x => x.ParentID == Q(c, "id")).OrderByDescending(x => x.DateCreated)
            .Select(x => { var j = Newtonsoft.Json.Linq.JObject.FromObject(x); j["byImgURL"] = Abs(c, x.ByImgURL); return j; })));
        Post<PrayerComment>("/api/PrayerRequests/Comment", (c, x) =>
        {
            if (!string.IsNullOrEmpty(x.ID))
            {
                var old = s.PrayerComments.Find(o => o.ID == x.ID);
                if (old == null) return Fail(404, "That comment no longer exists.");
                (old.Comment, old.DateCreated) = (x.Comment, now());
                return Json(old.ID);
            }
            if (s.Prayers.All(p => p.ID != x.ParentID)) return Fail(404, "That prayer request no longer exists.");
            (x.ID, x.DateCreated) = (NewId(), x.DateCreated == default ? now() : x.DateCreated);
            s.PrayerComments.Add(x);
            return Json(x.ID);
        });
        Del("/api/PrayerRequests/Comment", c => { s.PrayerComments.RemoveAll(x => x.ID == Q(c, "id")); return Done(); });
        Del("/api/PrayerRequests/PrayerRequest", c =>
        {
            if (s.Prayers.Find(p => p.ID == Q(c, "id")) is not { } p) return Fail(404, "That prayer request no longer exists.");
            if (!Eq(p.MG, Q(c, "mg"))) return Fail(403, "Only the member who asked for this prayer can delete it.");
            s.Prayers.Remove(p);
            s.PrayerComments.RemoveAll(x => x.ParentID == p.ID);
            return Done();
        });

        // ---- sermons and notes ----
        Post<SermonIDs>("/api/Sermons/NewSermons", (c, b) => Json(s.Sermons.Where(x => Eq(x.CG, b.CG) && !(b.IDs ?? []).Contains(x.ID)).OrderByDescending(x => x.ID)
            .Select(x => new { x.ID, x.CG, x.Church, x.Title, x.SubTitle, x.DateGiven, x.FirstNoteIntro, x.UnixTimeStamp, x.IsModified })));
        Get("/api/Sermons/NewSermon", c => s.Sermons.Find(x => x.ID == SermonNo(Q(c, "id")) && Eq(x.CG, Q(c, "cg"))) is { } x
            ? Json(new { x.ID, x.CG, x.Church, x.Title, x.SubTitle, x.DateGiven, x.FirstNoteIntro, x.UnixTimeStamp, x.IsModified,
                NoteFragments = x.NoteFragments.OrderBy(f => f.NoteOrder).ThenBy(f => f.FragmentIdx), x.Tags })
            : Fail(404, "That sermon is not available."));
        Get("/api/Sermons/UnsyncedSermonNotes", c =>
        {
            long.TryParse(Q(c, "ts"), out var ts);
            return Json(s.SermonNotes.Where(d => Eq(d.MG, Q(c, "mg")) && d.UnixTimeStamp > ts).OrderBy(d => d.UnixTimeStamp));
        });
        Get("/api/Sermons/SermonNotesList", c =>
        {
            var mg = Q(c, "mg").Length > 0 ? Q(c, "mg") : s.MemberByEmail(Q(c, "email"))?.MG;
            return Json(s.SermonNotes.Where(d => Eq(d.MG, mg)).OrderBy(d => d.UnixTimeStamp));
        });
        Post<SermonNotesDoc>("/api/Sermons/SermonNotes", (c, d) =>
        {
            if (string.IsNullOrEmpty(d.MG)) return Fail(400, "The notes have no member.");
            d.ID = $"{d.MG}_sermon_{d.SermonID}";
            d.DocType = 101;
            d.UnixTimeStamp = s.NextNotesTimestamp();
            s.SermonNotes.RemoveAll(x => x.ID == d.ID);
            s.SermonNotes.Add(d);
            return Json(d.UnixTimeStamp);
        });
        // plain text, not a JSON string: the app reads the body raw
        Get("/api/Sermons/VideoURL", c => Results.Text(
            s.Sermons.Find(x => x.ID == SermonNo(Q(c, "id")) && Eq(x.CG, Q(c, "cg")))?.VideoURL ?? "", "text/plain; charset=utf-8"));
        Get("/api/Sermons/MemberSermonNotesPDF", c =>
        {
            var d = s.SermonNotes.Find(d => d.ID == Q(c, "id") && Eq(d.MG, Q(c, "mg")));
            // Notes not sent yet (a sermon just taken from New Sermons): the church's sermon itself, its blanks and note boxes empty.
            if (d == null && s.Sermons.Find(x => x.ID == SermonNo(Q(c, "id"))) is { } x)
                d = new SermonNotesDoc { SermonID = x.ID, CG = x.CG, Church = x.Church, Title = x.Title, SubTitle = x.SubTitle,
                    DateGiven = x.DateGiven, FirstNoteIntro = x.FirstNoteIntro, NoteFragments = x.NoteFragments };
            return d != null ? Results.Bytes(Pdf.Render(d), "application/pdf") : Fail(404, "No such sermon.");
        });
        Del("/api/Sermons/DeleteSermonNotes", c => { s.SermonNotes.RemoveAll(d => d.ID == Q(c, "id") && Eq(d.MG, Q(c, "mg"))); return Done(); });
    }

    /// <summary>Great-circle distance in miles (haversine).</summary>
    public static double Miles(double lat1, double lon1, double lat2, double lon2)
    {
        double R(double d) => d * Math.PI / 180;
        var a = Math.Pow(Math.Sin(R(lat2 - lat1) / 2), 2) + Math.Cos(R(lat1)) * Math.Cos(R(lat2)) * Math.Pow(Math.Sin(R(lon2 - lon1) / 2), 2);
        return 3958.8 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }

    // request bodies that exist only on the wire
    sealed record ChurchSearch(string MG, string SearchType, string ZIPCode, decimal Latitude, decimal Longitude, int Miles);
    sealed record Attendance(long Item1, long Item2, string Item3, string Item4, string Item5);
    sealed record IdMg(string id, string mg);
    sealed record MgImg(string mg, string imgName);
    sealed record SermonIDs(string CG, List<int> IDs);
}
