/*
 * Holds the user-table commands as inline SQL text. CreateNew inserts a row flagged IsBase = 1 and
 * passes back its new id, timestamp and update time. UpdateUser writes the row only when the
 * caller's timestamp still matches, then returns the stored timestamp. GetList, GetAgentList and
 * GetById read users back. Callers therefore keep the timestamp from CreateNew or GetById and pass
 * it to UpdateUser.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    class SQLUser
    {
        /// <summary>
        /// The empty public constructor is not needed to reach the commands, since every field here
        /// is static.
        /// </summary>
        public SQLUser()
        {

        }

        internal static SQLParams CreateNew
            = SQLParams.Create(@"
                                                                INSERT INTO [User] 
                                                                ([LoginName]        ,[PasswordHashWithSalt]         ,[IsAgent]
                                                                ,[LoginAllowed]
                                                                ,[LastName]         ,[FirstName]        ,[ShortName]
                                                                ,[TurnoverTarget]   ,[PremiumAllowed]   ,[PremiumRate] 
                                                                ,[UpdateTime]       ,[IsBase]           ,[BaseId]
				                                                ,[Language]       ,[Fax]              ,[Tel]
                                                                ,[EmailAddress] 
                                                                ,[SelfDefined1]     ,[SelfDefined2]     ,[SelfDefined3]
                                                                ,[SelfDefined4]     ,[SelfDefined5])
                                                                VALUES
                                                                (@LoginName         ,@Password          ,@IsAgent 
                                                                ,@LoginAllowed
                                                                ,@LastName          ,@FirstName         ,@ShortName
                                                                ,@TurnoverTarget    ,@PremiumAllowed    ,@PremiumRate
                                                                ,GETDATE()          ,1                  ,NULL
				                                                ,@LanguageId        ,@Fax               ,@Tel
                                                                ,@EmailAddress
                                                                ,@SelfDefined1      ,@SelfDefined2      ,@SelfDefined3
                                                                ,@SelfDefined4      ,@SelfDefined5);

                                                                SET @UserId = SCOPE_IDENTITY()

                                                                SELECT 
                                                                    @Timestamp = [TIMESTAMP],
			                                                        @UpdateTime = [UpdateTime]
                                                                FROM 
                                                                    [User] 
                                                                WHERE 
                                                                    UserId = @UserId
                                                        ",
             CommandType.Text);


        internal static SQLParams UpdateUser
            = SQLParams.Create(@"
                                                                UPDATE
                                                                    [User]
                                                                SET 
                                                                    [PasswordHashWithSalt] = @Password, 
                                                                    [LoginAllowed] = @LoginAllowed,
                                                                    [IsAgent] = @IsAgent, 
                                                                    [LastName] = @LastName, 
                                                                    [FirstName] = @FirstName, 
                                                                    [ShortName] = @ShortName, 
                                                                    [TurnoverTarget] = @TurnoverTarget, 
                                                                    [PremiumAllowed] = @PremiumAllowed, 
                                                                    [PremiumRate] = @PremiumRate, 
                                                                    [UpdateTime] = GETDATE(), 
                                                                    [EmailAddress] = @EmailAddress, 
			                                                        [Language] = @LanguageId,
                                                                    [Fax] = @Fax,
                                                                    [Tel] = @Tel,
                                                                    [SelfDefined1] = @SelfDefined1,
                                                                    [SelfDefined2] = @SelfDefined2,
                                                                    [SelfDefined3] = @SelfDefined3,
                                                                    [SelfDefined4] = @SelfDefined4,
                                                                    [SelfDefined5] = @SelfDefined5,
                                                                    [LoginName] = @LoginName
                                                                WHERE
                                                                        [UserId] = @UserId
                                                                    AND
                                                                        [TIMESTAMP] = @Timestamp

                                                                SELECT 
                                                                    @NewTimestamp = [TIMESTAMP]
                                                                FROM 
                                                                    [User] 
                                                                WHERE 
                                                                    UserId = @UserId

                                                                ",
                CommandType.Text);


        internal static SQLParams Delete
            = SQLParams.Create("DELETE FROM [User] WHERE UserId = UserId AND Timestamp = @Timestamp", CommandType.Text);

        /// <summary>
        /// Excludes the row with UserId 1 along with any row not flagged IsBase = 1.
        /// </summary>
        internal static SQLParams GetList
           = SQLParams.Create("SELECT * FROM [User] WHERE IsBase = 1 AND UserId != 1", CommandType.Text);

        /// <summary>
        /// Same filter as GetList, narrowed further to rows with IsAgent = 1.
        /// </summary>
        internal static SQLParams GetAgentList
           = SQLParams.Create("SELECT * FROM [User] WHERE IsBase = 1 AND IsAgent = 1 AND UserId != 1", CommandType.Text);

        /// <summary>
        /// Unlike the two lists, this has no IsBase or UserId 1 filter, so it returns any user row
        /// with the given id.
        /// </summary>
        internal static SQLParams GetById
            = SQLParams.Create("SELECT * FROM [User] WHERE UserId = @UserId", CommandType.Text);

    }
}
