/// <summary>
/// Accumulates one day's revenue and three kinds of spending. CalculateTotalRenevue subtracts each
/// spending from revenue, so 500 revenue with 100, 50 and 80 spent gives 270. ClearStatistics zeros
/// all five fields, the total included.
/// </summary>
[System.Serializable]
public class MoneyStatistics
{
    public float Renevue;
    public float RackSpending;
    public float RackUpgradeSpending;
    public float SupplySpending;
    public float TotalRenevue;

    public void AddRenevue(float amount)
    {
        Renevue += amount;
    }
    
    public void AddRackSpending(float amount)
    {
        RackSpending += amount;
    }
    
    public void AddRackUpgradeSpending(float amount)
    {
        RackUpgradeSpending += amount;
    }
    
    public void AddSupplySpending(float amount)
    {
        SupplySpending += amount;
    }

    public void CalculateTotalRenevue()
    {
        TotalRenevue = Renevue - RackSpending - RackUpgradeSpending - SupplySpending;
    }

    public void ClearStatistics()
    {
        Renevue = 0;
        RackSpending = 0;
        RackUpgradeSpending = 0;
        SupplySpending = 0;
        TotalRenevue = 0;
    }
}
