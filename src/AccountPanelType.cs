public enum AccountPanelType
{
	// Passed as an int to PanelModel.CreateAccountCreatePanel; 1 starts registering, as the
	// Create button of TempAccountPanelScript does.
	ForceRegister = 1
}
