using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Data;
using System.Xml.Linq;
using System.Xml.XPath;
using FenleRex.Base;
using FenleRex.Helpers;
using FenleRex.Properties;
using Xunit;

namespace FenleRex.Tests
{
    public class SharedTests
    {
        // The dashlet preference: DashletViewModel writes Base64(ConvertToPHP(xml)), LoginViewModel
        // reads ConvertFromPHP(contents) and looks up dashlets/<name>/show under the first node.
        [Fact]
        public void DashletPreferenceReadsBackAsWritten()
        {
            var root = new XElement("USER_PREFERENCE",
                new XElement("dashlets",
                    new XElement("MyCalls", new XElement("show", "true"), new XElement("options")),
                    new XElement("MyCases", new XElement("show", "false"), new XElement("options"))),
                new XElement("dashlets", new XAttribute("index_array", "true"),
                    new XElement("index_0", "MyCalls"), new XElement("index_1", "MyCases")));

            string php = XmlHelper.ConvertToPHP(root);
            Assert.StartsWith("a:2:{s:8:\"dashlets\";a:2:{s:7:\"MyCalls\";a:2:{s:4:\"show\";s:4:\"true\";s:7:\"options\";a:0:{}}", php);
            Assert.Contains("a:2:{i:0;s:7:\"MyCalls\";i:1;s:7:\"MyCases\";}", php);

            var doc = (XElement)XDocument.Parse(XmlHelper.ConvertFromPHP(XmlHelper.ToBase64String(php))).FirstNode;
            var shows = doc.XPathSelectElement("dashlets").Elements()
                .ToDictionary(e => e.Name.LocalName, e => XmlHelper.ConvertToBoolean(e.XPathSelectElement("show").Value));
            Assert.Equal(new Dictionary<string, bool> { { "MyCalls", true }, { "MyCases", false } }, shows);
            Assert.Equal(php, XmlHelper.ConvertToPHP(doc));
        }

        // Text that PHP's serialize() wrote: byte lengths of UTF-8 strings, integer keys, booleans.
        [Fact]
        public void PhpSerializedTextIsRead()
        {
            string php = "a:2:{s:8:\"dashlets\";a:1:{s:6:\"MyBugs\";a:2:{s:4:\"show\";b:1;s:5:\"title\";s:7:\"Bugs \u00e9\";}}s:5:\"pages\";a:1:{i:0;s:1:\"x\";}}";
            var doc = XElement.Parse(XmlHelper.ConvertFromPHP(XmlHelper.ToBase64String(php)));

            Assert.True(XmlHelper.ConvertToBoolean(doc.XPathSelectElement("dashlets/MyBugs/show").Value));
            Assert.Equal("Bugs \u00e9", doc.XPathSelectElement("dashlets/MyBugs/title").Value);
            Assert.Equal("x", doc.XPathSelectElement("pages/index_0").Value);
        }

        [Fact]
        public void ConvertToBooleanReadsTrueAndOneOnly()
        {
            Assert.True(XmlHelper.ConvertToBoolean("true"));
            Assert.True(XmlHelper.ConvertToBoolean(" True "));
            Assert.True(XmlHelper.ConvertToBoolean("1"));
            Assert.False(XmlHelper.ConvertToBoolean("false"));
            Assert.False(XmlHelper.ConvertToBoolean("0"));
            Assert.False(XmlHelper.ConvertToBoolean(""));
            Assert.False(XmlHelper.ConvertToBoolean(null));
        }

        // RegistrationViewModel.ClickOK registers only when Decrypt(GetHashKey(user, param), key)
        // equals param; a wrong key, well formed or not, must neither match nor throw.
        [Fact]
        public void WrongProductKeyIsRefused()
        {
            var version = AppHelper.GetVersion();
            string param = string.Format("$${0}{1}{2}{3}$$", version.Major, version.Minor, version.Build, version.Revision);
            string hashKey = AppHelper.GetHashKey("someone", param);

            string wellFormed = Convert.ToBase64String(Enumerable.Range(1, 48).Select(i => (byte)(i * 7)).ToArray());
            foreach (string key in new[] { wellFormed, "ABCD-EFGH-IJKL", "", param, XmlHelper.ToBase64String(param) })
                Assert.NotEqual(param, AppHelper.Decrypt(hashKey, key));
        }

        private class ProbeViewModel : ViewModelBase<ProbeViewModel>
        {
            private string userName;

            public ProbeViewModel()
            {
                AddAllAttributeValidators();
                AddValidationFor(() => UserName).When(x => x.UserName == Globals.None).Show(AppStrings.InvalidValue);
            }

            [Required]
            [Display(Name = "UserName", ResourceType = typeof(AppStrings))]
            public string UserName
            {
                get { return userName; }
                set { userName = value; OnPropertyChanged("UserName"); }
            }
        }

        // ViewModelBase turns attributes (display names from AppStrings) and When/Show rules into
        // per-property errors; the first failing rule's message wins, and a valid value clears it.
        [Fact]
        public void ValidationFlagsAndClearsTheRules()
        {
            var vm = new ProbeViewModel();
            vm.ValidateAll();
            Assert.True(vm.HasErrors);
            Assert.Contains(AppStrings.UserName, vm["UserName"]);

            vm.UserName = Globals.None;
            Assert.Equal(AppStrings.InvalidValue, vm["UserName"]);

            vm.UserName = "admin";
            Assert.False(vm.HasErrors);
            Assert.Equal(string.Empty, vm["UserName"]);
        }

        private class FakeContext
        {
            public IQueryable<int> GetNumberInfo(string searchCriteria, int? limit = null)
            {
                return Enumerable.Range(0, int.Parse(searchCriteria)).AsQueryable().OrderByDescending(i => i);
            }

            public IEnumerable<string> GetWordInfo()
            {
                return new[] { "a", "b", "c" };
            }
        }

        // The list paging: the query is found by name, its parameter bound by name, and the view
        // shows one page of PageSize rows at a time.
        [Fact]
        public void PagedViewLoadsAndMovesThroughPages()
        {
            var view = new PagedCollectionView { DomainContext = new FakeContext(), QueryName = "GetNumberInfo", PageSize = 10 };
            var param = new Parameter { ParameterName = "searchCriteria", Value = "25" };
            view.QueryParameters.Add(param);
            int loaded = 0, changed = 0;
            view.LoadedData += (s, e) => loaded++;
            view.CollectionChanged += (s, e) => changed++;

            view.Load();
            Assert.Equal(1, loaded);
            Assert.True(changed > 0);
            Assert.Equal(Enumerable.Range(15, 10).Reverse(), view.Cast<int>());
            Assert.Equal(25, view.TotalItemCount);
            Assert.Equal(3, view.PageCount);
            Assert.False(view.MoveToPreviousPage());

            Assert.True(view.MoveToLastPage());
            Assert.Equal(new[] { 4, 3, 2, 1, 0 }, view.Cast<int>());
            Assert.False(view.MoveToNextPage());
            Assert.True(view.MoveToPreviousPage());
            Assert.Equal(1, view.PageIndex);

            param.Value = "3";
            view.Load();
            Assert.Equal(0, view.PageIndex);
            Assert.Equal(new[] { 2, 1, 0 }, view.Cast<int>());

            var words = new PagedCollectionView { DomainContext = new FakeContext(), QueryName = "GetWordInfo", PageSize = 2 };
            words.Load();
            Assert.True(words.MoveToNextPage());
            Assert.Equal(new[] { "c" }, words.Cast<string>());
        }
    }
}
