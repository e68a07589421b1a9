using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The staff list, kept in ranking order; saved with the shared state.
/// </summary>
[Serializable]
public class Company
{
    public List<Employee> Employees = new List<Employee>();

    public void RegisterEmployee(Employee employee)
    {
        if (!Employees.Contains(employee))
        {
            Employees.Add(employee);
        }
    }

    /// <summary>
    /// A new week starts everyone's earnings from zero, as the map zones they unlock are reset too.
    /// </summary>
    public void OnWeekStart()
    {
        for (int i = 0; i < Employees.Count; i++)
        {
            Employees[i].ResetEarnings();
        }
    }

    /// <summary>
    /// Ranks the staff by earnings, highest first; equal earnings keep their order.
    /// </summary>
    public void OnDayStart(int day)
    {
        Employees = Employees.OrderByDescending(e => e.Earnings).ToList();
    }
}
