/// <summary>
/// Plain settable container grouping two network settings objects and an enable flag.
/// </summary>
public class ConfigModel
{
    public RaspberryNetworkConfig RaspberryNetwork { get; set; }
    public DHCPNetworkConfig DHCPNetwork { get; set; }
    public bool ISCDHCPEnabled { get; set; }    
}
