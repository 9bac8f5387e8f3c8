// Client handlers that the controls of passwords/Shared/viewpasswords.aspx name.

// An item with no Value is a heading rather than an action: choosing it does not post back.
function CancelHeadingChoice(sender, args) {
    if (!args.get_item().get_value()) args.set_cancel(true);
}

function ListAdminActionsComboBoxIndexChanging(sender, args) {
    CancelHeadingChoice(sender, args);
}

function GridActionsIndexChanging(sender, args) {
    CancelHeadingChoice(sender, args);
}

function HideClearFilterButton() {
    document.getElementById("ClearFilterButton").style.display = "none";
}

function RefreshGrid() {
    document.getElementById("RadGrid2_StatusBar").innerHTML = "Loading...";
}
