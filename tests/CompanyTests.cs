/*
 * Checks the Company and Employee bookkeeping: duplicate registration, earnings that add up,
 * ranking at the start of a day and the weekly reset.
 */
using Xunit;

public class CompanyTests
{
	[Fact]
	public void EarningsAddUpAndTheWeekRanksAndResetsThem()
	{
		var company = new Company();
		var player = new Employee(Employee.ControlModes.Human, 0);
		var rival = new Employee(Employee.ControlModes.Human, 300);
		company.RegisterEmployee(player);
		company.RegisterEmployee(rival);
		company.RegisterEmployee(player);
		Assert.Equal(2, company.Employees.Count);

		player.AddEarnings(250);
		player.AddEarnings(100);
		Assert.Equal(350, player.Earnings);

		// Player 350 beats rival 300, so the day start puts the player first.
		company.OnDayStart(1);
		Assert.Same(player, company.Employees[0]);

		company.OnWeekStart();
		Assert.Equal(0, player.Earnings);
		Assert.Equal(0, rival.Earnings);
	}
}
