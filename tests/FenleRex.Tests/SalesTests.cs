/*
 * Each test fills a view model's search fields and runs its Search command through
 * TestDb.SearchCriteria, which hands back the criteria string that command gave its paged view.
 * That string is passed to the matching CrmDomainContext query method, and the test checks the
 * query's SQL text for filters that should or should not appear. TestDb.ParameterValues also reads
 * the values sent with that SQL. Two tests call the shared e-mail and currency rules in Globals
 * and AppHelper directly.
 */
using System.Linq;
using FenleRex.Helpers;
using FenleRex.ViewModels;
using Xunit;

namespace FenleRex.Tests
{
    /// <summary>
    /// Sales screens: the criteria a list or picker view model builds, read back as
    /// the WHERE of the query its paging source calls by name (SQL text from EF6, no server).
    /// </summary>
    public class SalesTests
    {
        [Fact]
        public void AccountsAdvancedSearchFiltersOnlyTheFieldsGiven()
        {
            // With SelectedIndex 1 the search reads the fields numbered 2 (AccountName2 here),
            // while the tests below with SelectedIndex 0 set the fields numbered 1.
            var vm = new AccountsViewModel { SelectedIndex = 1, AccountName2 = "Acme", City = "Paris", AnyEmail = "sales@", AccountType = "Customer" };
            var query = TestDb.NewContext().GetAccountInfo(TestDb.SearchCriteria(vm));
            string sql = query.ToString();

            Assert.Contains("[name] LIKE", sql);
            // One City value is checked against both the billing and the shipping city column.
            Assert.Contains("[billing_address_city] LIKE", sql);
            Assert.Contains("[shipping_address_city] LIKE", sql);
            // Only the column name is asserted for the e-mail filter, not a LIKE.
            Assert.Contains("[email_addresses]", sql);
            Assert.Contains("[account_type] =", sql);
            Assert.DoesNotContain("[website] LIKE", sql);
            Assert.DoesNotContain("[industry] =", sql);
            Assert.DoesNotContain("[assigned_user_id] =", sql);
            // Each filter sends its own value.
            var values = TestDb.ParameterValues(query);
            // Text filters send their value with a trailing %, so "Acme" becomes "Acme%", a prefix
            // match; the account type filter sends "Customer" unchanged, as an equality.
            Assert.Contains("Acme%", values);
            Assert.Contains("Paris%", values);
            Assert.Contains("Customer", values);
        }

        [Fact]
        public void FirstLoadAndUnreadableCriteriaGiveTheWholeList()
        {
            var ctx = TestDb.NewContext();
            // An empty string and an XML fragment cut off mid-element both give a query with no
            // LIKE filter at all.
            Assert.DoesNotContain("LIKE", ctx.GetAccountInfo("").ToString());
            Assert.DoesNotContain("LIKE", ctx.GetLeadInfo("<Criteria><Data").ToString());
        }

        [Fact]
        public void ContactsSearchByAccountNameGoesThroughTheLiveAccountLink()
        {
            var vm = new ContactsViewModel { SelectedIndex = 0, AccountName1 = "Acme" };
            string sc = TestDb.SearchCriteria(vm);
            var ctx = TestDb.NewContext();
            string sql = ctx.GetContactInfo(sc).ToString();

            Assert.Contains("[accounts_contacts]", sql);
            // The name column sits on a numbered extent alias of the linked account table, not on
            // the contact's own columns, so the assertion matches any Extent number.
            Assert.Matches(@"\[Extent\d\]\.\[name\] LIKE", sql);
            Assert.DoesNotContain("[first_name] LIKE", sql);
            // The CSV export runs the same filter.
            Assert.Matches(@"\[Extent\d\]\.\[name\] LIKE", ((IQueryable)ctx.GetContactExport(sc)).ToString());
        }

        [Fact]
        public void DoNotCallFiltersOnlyOnYesOrNo()
        {
            var ctx = TestDb.NewContext();
            // "Yes" adds the do_not_call filter, while an empty value (checked on the lead query)
            // adds none.
            Assert.Contains("[do_not_call] =", ctx.GetContactInfo("<Criteria><Data SelectedIndex=\"1\" DoNotCall=\"Yes\"/></Criteria>").ToString());
            Assert.DoesNotContain("[do_not_call] =", ctx.GetLeadInfo("<Criteria><Data SelectedIndex=\"1\" DoNotCall=\"\"/></Criteria>").ToString());
        }

        [Fact]
        public void LeadsQuickSearchFiltersNameAndLeadSource()
        {
            var vm = new LeadsViewModel { SelectedIndex = 0, FirstName1 = "Ann", LeadSource1 = "Cold Call" };
            string sql = TestDb.NewContext().GetLeadInfo(TestDb.SearchCriteria(vm)).ToString();

            Assert.Contains("[first_name] LIKE", sql);
            Assert.Contains("[lead_source] =", sql);
            Assert.DoesNotContain("[last_name] LIKE", sql);
        }

        [Fact]
        public void OpportunitiesSearchRefusesAnAmountThatIsNoNumber()
        {
            var vm = new OpportunitiesViewModel { SelectedIndex = 1, Amount = "lots" };
            // A non-numeric amount leaves the criteria empty and flags an error on the view model;
            // the next step shows that a numeric amount does build a filter.
            Assert.Equal("", TestDb.SearchCriteria(vm));
            Assert.True(vm.HasErrors);

            vm.Amount = "1000";
            string sql = TestDb.NewContext().GetOpportunityInfo(TestDb.SearchCriteria(vm)).ToString();
            Assert.Contains("[amount] =", sql);
            Assert.Contains("[accounts_opportunities]", sql);
        }

        [Fact]
        public void OpportunitiesCloseDateSearchesThatDay()
        {
            // ToShortDateString uses the current culture, the same one the view model reads the
            // date back in.
            var vm = new OpportunitiesViewModel { SelectedIndex = 1, CloseDate = new System.DateTime(2026, 12, 14).ToShortDateString() };
            string sql = TestDb.NewContext().GetOpportunityInfo(TestDb.SearchCriteria(vm)).ToString();

            // A date search becomes a range on date_closed, from a lower bound with >= to an upper
            // bound with <.
            Assert.Contains("[date_closed] >=", sql);
            Assert.Contains("[date_closed] <", sql);
        }

        [Fact]
        public void CampaignsNoneChoiceIsNoFilter()
        {
            // "---None---" counts as no choice, so only the name and type filters appear.
            var vm = new CampaignsViewModel { SelectedIndex = 1, CampaignName2 = "Spring", Status = "---None---", CampaignType = "Email" };
            string sql = TestDb.NewContext().GetCampaignInfo(TestDb.SearchCriteria(vm)).ToString();

            Assert.Contains("[name] LIKE", sql);
            Assert.Contains("[campaign_type] =", sql);
            Assert.DoesNotContain("[status] =", sql);
        }

        // The account, contact and lead forms check each e-mail address with this rule (their view
        // models hold WPF types and cannot load under Mono): a malformed address is refused, none is
        // allowed.
        [Fact]
        public void FormsRefuseAMalformedEmailAddress()
        {
            // An address with no @ is refused, and so is one whose domain has no dot (next line).
            Assert.True(Globals.IsEmailInvalid("john.smith"));
            Assert.True(Globals.IsEmailInvalid("john@acme"));
            Assert.False(Globals.IsEmailInvalid("john.smith@acme.com"));
            // An empty address counts as valid.
            Assert.False(Globals.IsEmailInvalid(""));
        }

        // The opportunity form restates its amount in US dollars ("-99") and between currencies
        // with this rule (its view model holds WPF types): a rate multiplies into the base currency.
        [Fact]
        public void OpportunityAmountIsRestatedThroughTheConversionRates()
        {
            var currencies = new[] { Globals.DefaultCurrency, new CurrencyData { Id = "eur", ConversionRate = 0.9 }, new CurrencyData { Id = "gbp", ConversionRate = 1.2 } };
            // 100 eur times rate 0.9 gives 90 in "-99".
            Assert.Equal("90", AppHelper.ConvertCurrency("eur", "-99", "100", currencies));
            // Going back, 90 divided by 0.9 gives 100 eur.
            Assert.Equal("100", AppHelper.ConvertCurrency("-99", "eur", "90", currencies));
            // Between two currencies the amount passes through the base: 100 × 0.9 = 90, then 90 /
            // 1.2 = 75 gbp.
            Assert.Equal("75", AppHelper.ConvertCurrency("eur", "gbp", "100", currencies));
        }

        [Fact]
        public void PickersSearchTheirOwnQueries()
        {
            var ctx = TestDb.NewContext();

            var account = new SelectAccountViewModel { City = "Paris" };
            // The account picker's City filters the shipping city.
            Assert.Contains("[shipping_address_city] LIKE", ctx.GetAccountInfo(TestDb.SearchCriteria(account)).ToString());

            // GroupUser adds an is_group filter. The user picker also always limits the list to
            // active, undeleted users, which shows up as literals in the SQL rather than as
            // parameters.
            var user = new SelectUserViewModel { FirstName = "Jo", GroupUser = true };
            string users = ctx.GetSelectUserInfo(TestDb.SearchCriteria(user)).ToString();
            Assert.Contains("[is_group] =", users);
            Assert.Contains("N'Active' = [Extent1].[status]", users);
            Assert.Contains("0 = [Extent1].[deleted]", users);
            Assert.Contains("[Extent1].[first_name] LIKE", users);
            Assert.DoesNotContain("[last_name] LIKE", users);

            var lead = new SelectLeadViewModel { Status = "New" };
            Assert.Contains("[status] =", ctx.GetSelectLeadInfo(TestDb.SearchCriteria(lead)).ToString());

            var opportunity = new SelectOpportunityViewModel { SalesStage = "Prospecting" };
            Assert.Contains("[sales_stage] =", ctx.GetSelectOpportunityInfo(TestDb.SearchCriteria(opportunity)).ToString());

            var contact = new SelectContactViewModel { LastName = "Smith" };
            Assert.Contains("[last_name] LIKE", ctx.GetContactInfo(TestDb.SearchCriteria(contact)).ToString());

            var campaign = new SelectCampaignViewModel { CampaignType = "Email" };
            Assert.Contains("[campaign_type] =", ctx.GetCampaignInfo(TestDb.SearchCriteria(campaign)).ToString());
        }
    }
}
