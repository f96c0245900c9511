/*
 * Runs the main application; on any exception, stops its threads and runs an exception game with
 * the original error instead.
 */
using System;
using Microsoft.Xna.Framework;

  

namespace GameLauncherXbox360{
  static class Program{

    static void Main(string[] args){
      Microsoft.Xna.Framework.GamerServices.GamerServicesComponent vGamerServicesComponent = null;
      try{
        using(Masters.MastersApplication.Singleton = new Masters.MastersApplication(true)){
          // Held outside the using block so the exception game can still receive it after a crash.
          vGamerServicesComponent = Masters.MastersApplication.Singleton.GameServicesComponent;
          Masters.MastersApplication.Singleton.Run();
        }
      }catch(Exception vException){
        // Errors are swallowed so the exception game still starts, even if Singleton was never
        // assigned.
        try{Masters.MastersApplication.Singleton.CancelThreads();}catch(Exception){}
        DebugXboxGame.ExceptionGame vExceptionGame = new DebugXboxGame.ExceptionGame(vException, vGamerServicesComponent);
        using(vExceptionGame)vExceptionGame.Run();
      }
    }
	
  }

}//end namespace GameLauncherXbox360
