/// <summary>
/// Plain text fields describing one entry, plus optional cause-partner details.
/// </summary>
public class InfoData
{
    public string latinName;
    public string infoTxt;

    public bool isCausePartner;
    public string causePartnerIconURL;
    public string causePartnerTxt;

    public string endangeredSpeciesTxt;
}
