/// <summary>
/// CsApp pairs one CsAppData record with a CsAppConfig and a yes-click flag; the parameterless
/// constructor leaves both references null.
/// </summary>
public class CsApp
{
    public CsAppData appData;
    public CsAppConfig appConfig;
    public bool IsClickedYes;

    public CsApp()
    {
        
    }

    public CsApp(CsAppData appData, CsAppConfig appConfig)
    {
        this.appData = appData;
        this.appConfig = appConfig;
    }

}
