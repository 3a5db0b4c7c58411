/*
 * Renders a filterable Telerik combo box of members and passes the chosen member to the parent.
 * Searches run server-side through OnRead once the typed filter has at least two characters, and
 * the last result set is kept so a selected Id can be mapped back to its model. SetMember lets a
 * parent preselect a member by Id: it stores a one-shot override and rebinds, so the next read
 * fetches just that member.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using Telerik.DataSource;

using Garmelin.Common.Extensions;
using Garmelin.Components;

using Garmelin.Models.Account;
using Garmelin.Models.Config;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Models;

using Garmelin.Services;

namespace Garmelin.Components
{
    public class MemberComboBox : ComponentBase
    {
        [Inject] private IApiService ApiService { get; set; }
        [Parameter] public string Placeholder { get; set; } = "Search Members";
        [Parameter] public EventCallback<MemberSearchModel> MemberSelected { get; set; }
        [Parameter] public bool? ActiveOnly { get; set; }

        private TelerikComboBox<MemberSearchModel, string> memberComboBox;
        private IEnumerable<MemberSearchModel> members;

        /// <summary>
        /// Shared search state reused across reads; SearchString is also the combo box's bound
        /// value, and page 1 with Take 10 limits results to the first ten matches.
        /// </summary>
        private MemberParameters parameters = new MemberParameters()
        {
            BenefitPlanId = null,
            CurrentPage = 1,
            Take = 10,
            OrderBy = "LastName,desc"
        };

        /// <summary>
        /// One-shot Id consumed and cleared by the next LoadMembers call.
        /// </summary>
        private string memberIdOverride = null;
        /// <summary>
        /// Last value seen by SelectMember, so a repeated OnChange for the same value is not
        /// forwarded.
        /// </summary>
        private object previousSelectedValue;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikComboBox<MemberSearchModel, string>>(0);
            builder.AddComponentParameter(1, "Class", "garmelin-combobox");
            builder.AddComponentParameter(2, "Placeholder", Placeholder);
            builder.AddComponentParameter(3, "TextField", "FullNameLastFirst");
            builder.AddComponentParameter(4, "ValueField", "Id");
            builder.AddComponentParameter(5, "Filterable", true);
            builder.AddComponentParameter(6, "Width", "225px");
            builder.AddComponentParameter(7, "OnRead", EventCallback.Factory.Create<ComboBoxReadEventArgs>(this, LoadMembers));
            builder.AddComponentParameter(8, "OnChange", EventCallback.Factory.Create<object>(this, SelectMember));
            builder.AddComponentParameter(9, "Value", parameters.SearchString);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => parameters.SearchString = value));
            builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => parameters.SearchString));
            // The captured reference is what SetMember uses to call Rebind.
            builder.AddComponentReferenceCapture(12, reference => memberComboBox = (TelerikComboBox<MemberSearchModel, string>)reference);
            builder.CloseComponent();
        }

        private async Task SelectMember(object selectedValue)
        {
            if (selectedValue != previousSelectedValue)
            {
                // If the Id is not among the last loaded members, null is passed to the callback.
                await this.MemberSelected.InvokeAsync(members.FirstOrDefault(m => m.Id == (string)selectedValue));
            }

            previousSelectedValue = selectedValue;
        }

        private async Task LoadMembers(ComboBoxReadEventArgs args)
        {
            if (memberIdOverride.IsNotNullOrEmpty())
            {
                var result = await ApiService.SearchPagedAsync<Member, MemberSearchModel>(
                    new MemberParameters { MemberId = memberIdOverride }
                );
                members = result.Data;

                args.Data = result.Data;
                memberIdOverride = null;
                return;
            }

            // Only the first filter is read, and it is cast to FilterDescriptor.
            var filterDescriptor = (FilterDescriptor)args.Request.Filters.FirstOrDefault();
            string keyword = filterDescriptor?.Value?.ToString();

            // A keyword such as "Sm" triggers a search; "S" or an empty filter leaves args.Data
            // unset.
            if (keyword.IsNotNullOrEmpty() && keyword.Length >= 2)
            {
                parameters.SearchString = keyword;
                // ActiveOnly is copied on every search, so later parameter changes take effect.
                parameters.Active = ActiveOnly;

                var result = await ApiService.SearchPagedAsync<Member, MemberSearchModel>(parameters);
                members = result.Data;

                args.Data = result.Data;
            }
        }

        public void SetMember(string memberId)
        {
            memberIdOverride = memberId;
            parameters.SearchString = memberId;
            // Marks the preselected Id as already seen, so its selection is not reported back
            // through MemberSelected.
            previousSelectedValue = memberId;
            // Rebind triggers OnRead, which takes the override branch.
            memberComboBox.Rebind();
        }
    }
}
