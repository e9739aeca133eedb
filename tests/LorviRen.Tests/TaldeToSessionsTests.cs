/*
 * Takes a payment session through its whole life against the GatewayFixture: create with user
 * fields, check, read fields, email, spawn, flag as template, search, cancel and destroy. Each
 * step relies on what the previous one left behind. A second fact lists session forms and their
 * field definitions, then the state and country lists through a caller-supplied HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TaldeTo;
using Xunit;

namespace LorviRen.Tests
{
    // T5: payment sessions, their forms and fields, against the stand-in.
    public class TaldeToSessionsTests : IClassFixture<GatewayFixture>
    {
        private const string User = "plain", Password = "Plain#Pass2024";
        private readonly GatewayFixture gw;
        public TaldeToSessionsTests(GatewayFixture gw) { this.gw = gw; }

        [Fact]
        public void A_session_is_created_checked_sent_spawned_searched_cancelled_and_destroyed()
        {
            // Sessions is taken from a TaldeTo object whose transURL and statsURL both point at
            // the fixture.
            var sessions = new TaldeTo.TaldeTo { transURL = gw.BaseUrl, statsURL = gw.BaseUrl }.Sessions;
            var created = sessions.CreateSession(new Sessions.CreateSessionRequest
            {
                username = User, password = Password, siteid = 2002, amount = "19.99", transtype = "SALE",
                userfields = new Dictionary<string, string> { { "invoice", "INV-9" } },
            });
            Assert.Equal("Success", created.response);
            string id = created.sessionid;

            var check = sessions.CheckSession(new Sessions.CheckSessionRequest { username = User, password = Password, sessionid = id });
            Assert.Equal(id, check.sessionid);
            // The custom user field sent at creation comes back from CheckSession under the same
            // key.
            Assert.Equal("INV-9", check.userfields["invoice"]);
            // GetSessionFields returns the session's stored fields, so the amount reads back
            // exactly as posted.
            Assert.Equal("19.99", sessions.GetSessionFields(new Sessions.GetSessionFieldsRequest { username = User, password = Password, sessionid = id }).fields["amount"]);

            var sent = sessions.SendSession(new Sessions.SendSessionRequest { username = User, password = Password, sessionid = id, email = "pay@example.com", send_email = "yes" });
            Assert.Equal("SENT", sent.email_result.status);
            // SpawnSession is given only the parent id and a new amount, and it returns an id
            // different from the parent's.
            string spawned = sessions.SpawnSession(new Sessions.SpawnSessionRequest { sessionid = id, amount = "5.00" }).sessionid;
            Assert.NotEqual(id, spawned);
            Assert.Equal("Success", sessions.SetSessionTemplateFlag(new Sessions.SetSessionTemplateFlagRequest { username = User, password = Password, sessionid = id }).response);

            // Searching site 2002 returns both sessions. The ids are sorted so the check does not
            // depend on reply order, and the template flag set above reads back as yes.
            var found = sessions.SearchSessions(new Sessions.SearchSessionsRequest { username = User, password = Password, siteid = 2002 }).sessions;
            Assert.Equal(new[] { id, spawned }, found.Select(s => s.sessionid).OrderBy(s => s));
            Assert.Equal("yes", found.Single(s => s.sessionid == id).template_flag);

            // After a cancel, sending fails with Error but destroying still succeeds. Once the
            // session is destroyed, checking it fails.
            Assert.Equal("Success", sessions.CancelSession(new Sessions.CancelSessionRequest { username = User, password = Password, sessionid = id }).response);
            Assert.Equal("Error", sessions.SendSession(new Sessions.SendSessionRequest { username = User, password = Password, sessionid = id, email = "pay@example.com" }).response);
            Assert.Equal("Success", sessions.DestroySession(new Sessions.DestroySessionRequest { username = User, password = Password, sessionid = id }).response);
            Assert.Equal("Error", sessions.CheckSession(new Sessions.CheckSessionRequest { username = User, password = Password, sessionid = id }).response);
        }

        [Fact]
        public async Task Forms_field_definitions_states_and_countries_are_listed()
        {
            var sessions = new Sessions(gw.BaseUrl, gw.BaseUrl);
            // The first form's id drives the field lookup, and each field returned must carry that
            // same formid.
            var forms = (await sessions.GetSessionFormsListAsync(new Sessions.GetSessionFormsListRequest { username = User, password = Password, clientid = 1001 })).sessionforms;
            Assert.NotEmpty(forms);
            var fields = (await sessions.GetFormFieldDefinitionsAsync(new Sessions.GetFormFieldDefinitionsRequest { username = User, password = Password, clientid = 1001, formid = forms[0].formid })).formfields;
            Assert.NotEmpty(fields);
            Assert.All(fields, f => Assert.Equal(forms[0].formid, f.formid));

            using (var client = new HttpClient { BaseAddress = new Uri(gw.BaseUrl) })
            {
                // State and country lists are looked up by abbreviation and by name through the
                // caller's HttpClient.
                var states = (await sessions.GetSessionFormFieldStateListAsync(client, new Sessions.GetSessionFormsFieldStateListRequest { username = User, password = Password })).states;
                Assert.Equal("Illinois", states.Single(s => s.abbr == "IL").state);
                var countries = (await sessions.GetSessionFormFieldCountryListAsync(client, new Sessions.GetSessionFormsFieldCountryListRequest { username = User, password = Password })).countries;
                Assert.Equal("US", countries.Single(c => c.countryname == "United States").ccode);
            }
        }
    }
}
