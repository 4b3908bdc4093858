/*
 * Defines a 64-bit flag set of marketing node types, which are combined with bitwise OR into masks
 * such as the email picker's SelectMode.
 */
using System;

namespace Norrovia.Management.Marketing.Nodes
{
	/// <summary>
	/// Each member from Dashboard to EmailAutomationRoot has its own bit, 1 through 31, so masks
	/// can combine and test them with &amp; or HasFlag.
	/// </summary>
	[Flags]
	public enum MarketingNodeType : long
	{
		Dashboard = 1 << 1, // 2
		EmailRoot = 1 << 2, // 4
		EmailAll = 1 << 3, // 8
		EmailTopFolder = 1 << 4, // 16
		EmailFolder = 1 << 5, // 32
		EmailDraftFolder = 1 << 6, // 64
		EmailScheduledFolder = 1 << 7, //128
        EmailSentFolder =  1 << 8, // 256
		EmailSplitTestFolder = 1 << 9, // 512
		EmailTemplates = 1 << 10, // 1024
		SmpRoot = 1 << 11, // 2048
		SmpAll = 1 << 12, // 4096
		SmpTopFolder = 1 << 13, // 8192
		SmpFolder = 1 << 14, // 16384
		SmpDraftFolder = 1 << 15, // 32768
		SmpScheduledFolder = 1 << 16, // 65536
		SmpPublishedFolder = 1 << 17, // 131072
		LeadsRoot = 1 << 18, // 262144
		LeadsStatesRoot = 1 << 19, // 524288
		LeadsState = 1 << 20, // 1048576
		LeadsNotLeads = 1 << 21, // 2097152
		LeadsPotentialLeads = 1 << 22, // 4194304
		LeadsExcludedCompanies = 1 << 23, // 8388608
		Sms = 1 << 24, // 16777216
		SplitTest = 1 << 25, // 33554432
		ProfileRoot = 1 << 26, // 67108864
		ProfileNew = 1 << 27, // 134217728
		ProfileUsage = 1 << 28, // 268435456
		Profile = 1 << 29, // 536870912
		LeadsApprovedLeads = 1 << 30,  //1073741824
		EmailAutomationRoot = 1 << 31, //-2147483648

		/// <summary>
		/// These members reuse bits 0 to 4, so ReportRoot equals Dashboard, FlowsRootNode equals
		/// EmailRoot, Comments equals EmailAll and Insights equals EmailTopFolder; a mask that
		/// includes one also matches its twin.
		/// </summary>
		EmailUserSmartSearchesRoot = 1 << 0, // 1
		ReportRoot = 1 << 1, // 2
		FlowsRootNode = 1 << 2, // 4
		Comments = 1 << 3, // 8
		Insights = 1 << 4, // 16

		/// <summary>
		/// All has every bit set, so it matches any member.
		/// </summary>
		All = -1, // -1
	}
}
