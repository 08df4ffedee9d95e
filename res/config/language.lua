-- The language table: text by id.
language = {
    [105012] = "Checking for updates...",
    [105013] = "Loading game code...",
    [105014] = "Downloading game code...",
    [105030] = "Loading configs...",
    [105031] = "Start game",
    [105032] = "Loading the create-role scene...",
    [107492] = "You may not attack players inside a safe area.",
    [107493] = "The target stands in a safe area.",
    [110329] = "Select a target first.",
    [110641] = "Players below the protected level may not be attacked.",
    [123604] = "Notice",
    [123605] = "No notice at the moment.",
    [123606] = "OK",
}
