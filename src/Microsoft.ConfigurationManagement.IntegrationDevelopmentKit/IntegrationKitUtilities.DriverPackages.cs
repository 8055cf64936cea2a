using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ConfigurationManagement.ManagementProvider;
using IO = System.IO;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit.Properties;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    /// <summary>
    /// The IntegrationKitUtilities class contains several helper functions for integration into the UI.
    /// </summary>
    public partial class IntegrationKitUtilities
    {
        /// <summary>
        /// Adds a driver to the specified category.  If the category doesn't exist one is created.
        /// </summary>
        /// <param name="connection">Open WqlConnectionManager</param>
        /// <param name="driver">The SMS_Driver ResultObject corresponding to the driver being added.</param>
        /// <param name="categoryName">The name of the category driver is being added to.</param>
        /// <returns>An ResultObject representing the driver instance is returned.  Null if failed.</returns>
        public static IResultObject AddDriverToCategory(WqlConnectionManager connection, IResultObject driver, string categoryName)
        {
            IResultObject updatedDriver = null;

            try
            {
                // Only SmsException is caught below, so these ArgumentExceptions still reach the
                // caller even though they are thrown inside the try.
                if (null == connection)
                {
                    throw new ArgumentException(Resources.Error_InvalidParameter, "connection");
                }
                if (string.IsNullOrEmpty(categoryName))
                {
                    throw new ArgumentException(Resources.Error_InvalidParameter, "categoryName");
                }
                if (null == driver)
                {
                    throw new ArgumentException(Resources.Error_InvalidParameter, "driver");
                }

                LogLine(LogFile, "Now in AddDriverToCategory\n", DebugEnabled);

                string categoryId = string.Empty;

                // Check to see if the category exists, if not, create it
                IResultObject existingCategory = CreateDriverCategory(connection, categoryName);

                // If we still don't have a category object, we have a problem
                if (null == existingCategory)
                {
                    LogLine(LogFile, "Unable to create category\n", DebugEnabled);
                    return null;
                }

                // The driver stores category unique IDs, not names, so the name must resolve to an
                // ID first. An empty ID is treated the same as a category that could not be
                // created.
                categoryId = GetROStringProperty(existingCategory, "CategoryInstance_UniqueID");

                if (string.IsNullOrEmpty(categoryId))
                {
                    LogLine(LogFile, "Unable to create category\n", DebugEnabled);
                    return null;
                }

                #region ExistingCategoryIds
                LogLine(LogFile, "Categories assigned to this driver already:", DebugEnabled);
                // The driver's current category IDs are copied into a growable list. If the target
                // ID is already there, the driver is returned unchanged and nothing is written, so
                // the same ID is never stored twice.
                ArrayList existingIds = new ArrayList(driver["CategoryInstance_UniqueIDs"].StringArrayValue);
                foreach (string id in existingIds)
                {
                    LogLine(LogFile, " >> " + id, DebugEnabled);
                    if (categoryId == id)
                    {
                        LogLine(LogFile, "Already exists\n", DebugEnabled);
                        return driver;
                    }
                }
                #endregion ExistingCategoryIds

                existingIds.Add(categoryId);

                LogLine(LogFile, "Adding '" + categoryId + "' = to the driver\n", DebugEnabled);
                // The whole ID array is replaced, with the new ID appended after the existing ones
                // in their original order. Get runs after Put so that the returned driver reflects
                // what the server saved.
                driver["CategoryInstance_UniqueIDs"].StringArrayValue = (string[])existingIds.ToArray(typeof(string));
                driver.AutoCommit = true;
                driver.Put();
                driver.Get();
                driver.AutoRefresh = true;

                updatedDriver = driver;
            }
            catch (SmsException x)
            {
                LogLine(LogFile, "Failed to add the category" + x.Message, DebugEnabled);
                LogException(LogFile, x);
                return null;
            }

            return updatedDriver;
        }

        /// <summary>
        /// Gets the master instance ID for a category from the driver catalog.
        /// </summary>
        /// <param name="connection">Open WqlConnectionManager</param>
        /// <param name="categoryName">The name of the category.</param>
        /// <returns>The servers' master instance ID for the specified category.  Null if failed.</returns>
        public static int? GetCategoryID(WqlConnectionManager connection, string categoryName)
        {
            int? result = null;

            try
            {
                if (null == connection)
                {
                    throw new ArgumentException("connection", Resources.Error_InvalidParameter);
                }
                if (string.IsNullOrEmpty(categoryName))
                {
                    throw new ArgumentException("categoryName", Resources.Error_InvalidParameter);
                }

                LogLine(LogFile, "Now in AddDriverToCategory\n", DebugEnabled);

                // Single quotes are doubled so the name stays inside the WQL string literal; for
                // example, Vendor's drivers becomes Vendor''s drivers.
                string wql = "SELECT * From SMS_CategoryInstance WHERE LocalizedCategoryInstanceName = '" + categoryName.Replace("'", "''") + "'";
                IResultObject rObj = ExecuteNullableQuery(connection, wql);

                result = null;

                // Only the first matching category is used, and any others with the same localized
                // name are ignored. A null query result fails in this loop and is turned into null
                // by the general catch.
                foreach (IResultObject category in rObj)
                {
                    result = GetROIntegerProperty(category, "CategoryInstanceID");
                    break;
                }
                // A null return means either that the category was not found or that the lookup
                // failed, and callers cannot tell which.
                if (null == result)
                {
                    LogLine(LogFile, "Category not found in master list\n", DebugEnabled);
                    return null;
                }
                else
                {
                    LogLine(LogFile, "Category ID found : " + result + "\n", DebugEnabled);
                }
            }
            catch (SmsQueryException smsQueryException)
            {
                LogLine(LogFile, "Exception occurred in ImportInfDriver() : " + smsQueryException.ExtendStatusErrorCode +
                    "\n" + smsQueryException.Details + "\n" + smsQueryException.Data +
                    "\n" + smsQueryException.TargetSite + "\n" + smsQueryException.InnerException +
                    "\n" + smsQueryException.Message + "\n" + smsQueryException.StackTrace, DebugEnabled);
                LogException(LogFile, smsQueryException);
                return null;
            }
            catch (System.Exception ex)
            {
                LogLine(LogFile, "Exception occured in ImportInfDriver().\n" + ex.Message, DebugEnabled);
                LogException(LogFile, ex);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Removes a driver from the specified category.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="driver">The SMS_Driver ResultObject corresponding to the driver being added.</param>
        /// <param name="categoryName">The name of the category driver is being added to.</param>
        /// <returns>0 if successfull, 1 or greater if not.</returns>
        public static int RemoveDriverFromCategory(WqlConnectionManager connection, IResultObject driver, string categoryName)
        {
            // The return codes are 0 for success and 1 for every failure path. Argument exceptions
            // are not SmsException, so they propagate to the caller instead of returning 1.
            int index = 0;

            try
            {
                if (string.IsNullOrEmpty(categoryName))
                {
                    throw new ArgumentException("categoryName", Resources.Error_InvalidParameter);
                }
                if (null == driver)
                {
                    throw new ArgumentException("driver", Resources.Error_InvalidParameter);
                }

                string wql = "SELECT * From SMS_CategoryInstance WHERE LocalizedCategoryInstanceName = '" + categoryName.Replace("'", "''") + "'";

                IResultObject rObj = ExecuteNullableQuery(connection, wql); 

                if (null == rObj)
                {
                    LogLine(LogFile, "Category not found in master list\n", DebugEnabled);
                    return 1;
                }

                ArrayList updatedIds = new ArrayList(driver["CategoryInstance_UniqueIDs"].StringArrayValue);

                // Every category sharing the localized name has its ID removed. ArrayList.Remove
                // drops only the first occurrence of each ID and does nothing when the ID is
                // absent, so removing a category the driver lacks still returns 0.
                foreach (IResultObject category in rObj)
                {
                    updatedIds.Remove(category["CategoryInstance_UniqueID"].StringValue);
                }

                driver["CategoryInstance_UniqueIDs"].StringArrayValue = (string[])updatedIds.ToArray(typeof(string));
                driver.AutoCommit = true;
                // Unlike the add path, the driver is not read back after Put.
                driver.Put();

                index = 0;
            }
            catch (SmsException x)
            {
                LogLine(LogFile, "Failed to remove category :" + x.Message, DebugEnabled);
                LogException(LogFile, x);
                index = 1;
            }

            return index;
        }

        /// <summary>
        /// Creates a driver package.
        /// </summary>
        /// <param name="connection">Open WqlConnectionManager</param>
        /// <param name="packageName">The name of the package.</param>
        /// <param name="packageDescription">The description of the package.</param>
        /// <param name="packageSourcePath">The path to the package source on the server.  Must be an existing directory.</param>
        /// <param name="packageMfr">(optional): The manufacturer of the package.</param>
        /// <param name="packageVersion">(optional): The version of the package.</param>
        /// <returns>An IResultObject representing the driver instance is returned.  Null if failed.</returns>
        public static IResultObject CreateDriverPackage(WqlConnectionManager connection, string packageName,
            string packageDescription, string packageSourcePath, string packageMfr, string packageVersion) 
        {
            try
            {
                // These argument exceptions are raised inside the try, so the System.Exception
                // handler below catches them and the method returns null rather than throwing.
                if (null == connection)
                {
                    throw new ArgumentNullException("connection", Resources.Error_InvalidParameter);
                }
                if (string.IsNullOrEmpty(packageName))
                {
                    throw new ArgumentNullException("packageName", Resources.Error_InvalidParameter);
                }

                // The directory is checked from the machine running this code. If it is missing,
                // the method returns null without logging anything.
                if (!IO.Directory.Exists(packageSourcePath))
                {
                    return null;
                }

                // Names longer than 50 characters keep only their first 50 (Remove(50) drops index
                // 50 onward), so a 60-character name becomes 50. Truncating before the lookup lets
                // a later call with the same long name find and update the package created
                // earlier.
                if (packageName.Length > 50)
                {
                    LogLine(LogFile, "Package name must be less than 50 characters. Truncating...", DebugEnabled);
                    packageName = packageName.Remove(50);
                }

                // See if the package already exists
                IResultObject driverPackage = null;
                // When several packages share the name, only the first one returned is reused.
                IResultObject driverPackages = GetPackageByName(connection, packageName, PackageType.DriverPackage, null);
                if (null != driverPackages)
                {
                    foreach (IResultObject pkg in driverPackages)
                    {
                        driverPackage = pkg;
                        break; // there should be only one, but if somehow not we just take the first
                    }
                }

                if (null != driverPackage)
                {
                    string existingPackageId = GetROStringProperty(driverPackage, "PackageID");

                    if (!string.IsNullOrEmpty(existingPackageId))
                    {
                        LogLine(LogFile, "Existing package will be updated.", DebugEnabled);
                        // The matched package is loaded again by its PackageID before its fields
                        // are overwritten. If the PackageID is empty, the query row itself is
                        // written instead.
                        driverPackage = connection.GetInstance("SMS_DriverPackage.PackageID='" + existingPackageId + "'");
                    }
                }
                else // the package doesn't exist yet
                {
                    driverPackage = connection.CreateInstance("SMS_DriverPackage");
                    if (null == driverPackage)
                    {
                        LogLine(LogFile, "new package object was null after CreateInstance.", DebugEnabled);
                        return null;
                    }
                    else
                    {
                        LogLine(LogFile, "New package object instance created.", DebugEnabled);
                    }
                }

                // These fields are written on both the create path and the update path. Updating
                // an existing package replaces its description, manufacturer and version with the
                // values passed in, even when they are null or empty.
                driverPackage["Name"].StringValue = packageName;
                driverPackage["Description"].StringValue = packageDescription;
                driverPackage["PkgSourceFlag"].IntegerValue = 2;
                driverPackage["PkgSourcePath"].StringValue = packageSourcePath;
                driverPackage["Manufacturer"].StringValue = packageMfr;
                driverPackage["Version"].StringValue = packageVersion;
                driverPackage["PackageType"].IntegerValue = 3;
                driverPackage["PkgFlags"].IntegerValue = 0;

                // Put runs before Get so that the returned object holds the values the server
                // stored, including any it assigned to a new package.
                driverPackage.AutoCommit = true;
                driverPackage.Put();
                driverPackage.AutoRefresh = true;
                driverPackage.Get();

                return driverPackage;
            }
            catch (SmsQueryException smsQueryException)
            {
                LogLine(LogFile, "Exception occurred in CreateDriverPackage() : " + smsQueryException.ExtendStatusErrorCode +
                    "\n" + smsQueryException.Details + "\n" + smsQueryException.Data +
                    "\n" + smsQueryException.TargetSite + "\n" + smsQueryException.InnerException +
                    "\n" + smsQueryException.Message + "\n" + smsQueryException.StackTrace, DebugEnabled);
                LogException(LogFile, smsQueryException);
                return null;
            }
            catch (System.Exception ex)
            {
                LogLine(LogFile, "Exception occured in CreateDriverPackage().\n" + ex.Message, DebugEnabled);
                LogException(LogFile, ex);
                return null;
            }
        }

        /// <summary>
        /// Adds the specified driver to the specified driver package.
        /// </summary>
        /// <param name="connection">Open WqlConnectionManager</param>
        /// <param name="driver">An IResultObject containing a driver instance.</param>
        /// <param name="driverPackage">An IResultObject containing a driver package instance.</param>
        /// <returns>The updated driver package instance.  Null if failed.</returns>
        public static IResultObject AddDriverToDriverPackage(WqlConnectionManager connection, IResultObject driver, IResultObject driverPackage)
        {
            // These checks sit outside the try, so bad arguments throw to the caller instead of
            // returning null.
            if (null == connection)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "connection");
            }
            if (null == driver)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "driver");
            }
            if (null == driverPackage)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "driverPackage");
            }

            try
            {
                LogLine(LogFile, "Now in AddDriverToDriverPackage() ", DebugEnabled);

                int? driverId = GetROIntegerProperty(driver, "CI_ID");
                if (!driverId.HasValue)
                {
                    return null;
                }

                List<int> contentIds = new List<int>();

                // CI_ID is an integer, so it is appended without quotes.
                string wql = "Select * from SMS_CIToContent where CI_ID=" + driverId.Value;
                IResultObject rObj = ExecuteNullableQuery(connection, wql);

                if (null == rObj)
                {
                    LogLine(LogFile, "Select * from SMS_CIToContent where CI_ID='" + driverId + "' failed to get an object", DebugEnabled);
                    return null;
                }

                // Rows without a ContentID are skipped. If none remain, AddDriverContent is still
                // called with an empty array.
                foreach (IResultObject rsObj in rObj)
                {
                    int? contentId = GetROIntegerProperty(rsObj, "ContentID");
                    if (contentId.HasValue)
                    {
                        contentIds.Add(contentId.Value);
                        LogLine(LogFile, "Added ContentID '" + contentId + "' to the list", DebugEnabled);
                    }
                } // foreach (IResultObject rsObj in rObj)

                List<string> contentSourcePaths = new List<string>();

                // for whatever reason, the method wants the value in an array
                string driverSourcePath = GetROStringProperty(driver, "ContentSourcePath");
                contentSourcePaths.Add(driverSourcePath);
                LogLine(LogFile, "Added contentSourcePath : " + driverSourcePath, DebugEnabled);

                Dictionary<string, object> inParams = new Dictionary<string, object>();
                inParams.Add("bRefreshDPs", false);
                // One source path is sent for all of the driver's content IDs, wrapped in an array
                // as the method expects.
                inParams.Add("ContentIDs", contentIds.ToArray());
                inParams.Add("ContentSourcePath", contentSourcePaths.ToArray());

                LogLine(LogFile, "Starting driverPackage.ExecuteMethod(\"AddDriverContent\", inParams)", DebugEnabled);
                driverPackage.ExecuteMethod("AddDriverContent", inParams);

                LogLine(LogFile, "Added driver to package", DebugEnabled);

                // The same package object is returned and is not re-read after the method call.
                return driverPackage;

            }
            catch (SmsQueryException smsQueryException)
            {
                LogLine(LogFile, "SmsQueryException trying to add driver to driver package. " +
                    "ExtendStatusErrorCode: " + smsQueryException.ExtendStatusErrorCode, DebugEnabled);
                LogLine(LogFile, "\n" + smsQueryException.Details + "\n" + smsQueryException.Data +
                    "\n" + smsQueryException.TargetSite + "\n" + smsQueryException.InnerException +
                    "\n" + smsQueryException.Message + "\n" + smsQueryException.StackTrace, DebugEnabled);

                LogException(LogFile, smsQueryException);
                return null;
            }
            catch (SmsException smsX)
            {
                LogLine(LogFile, "Failed to add driver to driver package. Error: " + smsX.Message, DebugEnabled);
                LogException(LogFile, smsX);
                return null;
            }
        }

        /// <summary>
        /// Deletes a driver from the specified driver package.
        /// </summary>
        /// <param name="connection">Open WqlConnectionManager</param>
        /// <param name="driver">An IResultObject containing a driver instance.</param>
        /// <param name="driverPackage">An IResultObject containing a driver package instance.</param>
        /// <returns>True or False if the driver was removed from the package.</returns>
        public static bool DeleteDriverFromDriverPackage(WqlConnectionManager connection, IResultObject driver, IResultObject driverPackage)
        {
            if (null == connection)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "connection");
            }
            if (null == driver)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "driver");
            }
            if (null == driverPackage)
            {
                throw new ArgumentException(Resources.Error_InvalidParameter, "driverPackage");
            }

            try
            {
                LogLine(LogFile, "Now in AddDriverToDriverPackage() ", DebugEnabled);

                int? driverId = GetROIntegerProperty(driver, "CI_ID");
                if (!driverId.HasValue)
                {
                    return false;
                }

                List<int> contentIds = new List<int>();

                string wql = "Select * from SMS_CIToContent where CI_ID=" + driverId.Value;
                IResultObject rObj = ExecuteNullableQuery(connection, wql);

                if (null == rObj)
                {
                    LogLine(LogFile, "Select * from SMS_CIToContent where CI_ID='" + driverId + "' failed to get an object", DebugEnabled);
                    return false;
                }

                foreach (IResultObject rsObj in rObj)
                {
                    int? contentId = GetROIntegerProperty(rsObj, "ContentID");
                    if (contentId.HasValue)
                    {
                        contentIds.Add(contentId.Value);
                        LogLine(LogFile, "Added ContentID '" + contentId + "' to the list", DebugEnabled);
                    }
                } // foreach (IResultObject rsObj in rObj)

                Dictionary<string, object> inParams = new Dictionary<string, object>();
                inParams.Add("ContentIDs", contentIds.ToArray());
                inParams.Add("bRefreshDPs", false);

                // Removing content needs only the content IDs. True is returned once the call
                // completes, even when the ID list was empty.
                driverPackage.ExecuteMethod("RemoveDriverContent", inParams);

                LogLine(LogFile, "Removed driver from package", DebugEnabled);

                return true;
            }
            catch (SmsQueryException smsQueryException)
            {
                LogLine(LogFile, "SmsQueryException trying to add driver to driver package. " +
                    "ExtendStatusErrorCode: " + smsQueryException.ExtendStatusErrorCode, DebugEnabled);
                LogLine(LogFile, "\n" + smsQueryException.Details + "\n" + smsQueryException.Data +
                    "\n" + smsQueryException.TargetSite + "\n" + smsQueryException.InnerException +
                    "\n" + smsQueryException.Message + "\n" + smsQueryException.StackTrace, DebugEnabled);

                LogException(LogFile, smsQueryException);
                return false;
            }
            catch (SmsException smsX)
            {
                LogLine(LogFile, "Failed to add driver to driver package. Error: " + smsX.Message, DebugEnabled);
                LogException(LogFile, smsX);
                return false;
            }
        }

        /// <summary>
        /// Deletes the specified driver package.
        /// </summary>
        /// <param name="connection">Open WqlConnectionManager</param>
        /// <param name="packageId">The package ID to delete.</param>
        /// <returns>True or False if the driver package was deleted.</returns>
        public static bool DeleteDriverPackage(WqlConnectionManager connection, string packageId)
        {
            // Only SmsException is caught. A null connection or any other exception reaches the
            // caller.
            try
            {
                IResultObject package = connection.GetInstance("SMS_DriverPackage.packageId='" + packageId + "'");
                // A package ID that matches no instance returns false without an attempt to
                // delete.
                if (null == package)
                {
                    return false;
                }

                package.Delete();

                return true;
            }
            catch (SmsException smsX)
            {
                LogLine(LogFile, "Failed to delete driver package: " + smsX.Message, DebugEnabled);
                LogException(LogFile, smsX);
                return false;
            }
        }

        /// <summary>
        /// Returns a collection of package IDs for the packages that the specified driver belongs to.
        /// </summary>
        /// <param name="connection">Open WqlConnectionManager</param>
        /// <param name="driverId">The driver INSTANCE ID to check</param>
        /// <returns>The collection of package IDs for the packages that the specified driver belongs to.</returns>
        public static List<string> GetPackagesContainingDriver(WqlConnectionManager connection, int driverId)
        {
            // These checks throw before the query runs. A driverId of zero or less is rejected.
            ArgumentNotNull(connection, "connection");
            ArgumentGreaterThanZero(driverId, "driverId");

            // this is the returned list
            List<string> driverPkgs = new List<string>();

            // Execute the query
            IResultObject rObj = null;
            string wql = "Select * from SMS_PackageToContent as pkg INNER JOIN SMS_CIToContent as ci ON pkg.ContentID = ci.ContentID where ci.CI_ID = " + driverId;
            // Any exception from the query returns null rather than an empty list. Callers can
            // tell a failed lookup (null) from a driver that is in no package (empty list).
            try
            {
                rObj = ExecuteNullableQuery(connection, wql);
            }
            catch
            {
                LogLine(LogFile, "Select * from SMS_PackageToContent as pkg INNER JOIN SMS_CIToContent as ci ON pkg.ContentID = ci.ContentID where ci.CI_ID = " + driverId + "' caused an exception", DebugEnabled);
                return null;
            }

            if (null == rObj)
            {
                LogLine(LogFile, "Select * from SMS_PackageToContent as pkg INNER JOIN SMS_CIToContent as ci ON pkg.ContentID = ci.ContentID where ci.CI_ID = " + driverId + "' failed to get an object", DebugEnabled);
                return null;
            }

            // this is a temp var to hold each package ID while in the foreach loop
            string packageId = string.Empty;

            // One or more packages were returned
            if (GetNumberOfChildObjects(rObj) > 0)
            {
                // loop through all the packages returned
                // if the main query returns a result, you don't use the indexer to get
                // it, it needs to loop through for some reason
                foreach (IResultObject pkg in rObj)
                {
                    // The join returns one row per shared ContentID. A package holding two of the
                    // driver's content items therefore appears twice in the list, because nothing
                    // here removes duplicates.
                    packageId = GetROStringProperty(pkg, "PackageID");
                    if (!string.IsNullOrEmpty(packageId))
                    {
                        driverPkgs.Add(packageId);
                        LogLine(LogFile, "Added PackageID '" + packageId + "' to the list", DebugEnabled);
                    }
                }
            }
            else // we didn't get multiple packages returned, it's just one
            {
                // When there are no child objects, the result itself is read as a single row. If
                // it has no PackageID, nothing is added and an empty list comes back, which means
                // the driver is in no package.
                packageId = GetROStringProperty(rObj, "PackageID");
                if (!string.IsNullOrEmpty(packageId))
                {
                    driverPkgs.Add(packageId);
                    LogLine(LogFile, "Added PackageID '" + packageId + "' to the list", DebugEnabled);
                }
            }

            // check the collection ... if it's empty, then the driver doesn't exist in any packages.

            return driverPkgs;
        }

        /// <summary>
        /// Add the specified driver to a boot image package.
        /// </summary>
        /// <param name="connection">Open WqlConnectionManager</param>
        /// <param name="driverId">The driver to add.</param>
        /// <param name="bootImagePackageId">The boot image package to add the driver to.</param>
        /// <returns>The updated boot image package.  Or, null if the driver could not be added.</returns>
        public static IResultObject AddDriverToBootImagePackage(WqlConnectionManager connection, int driverId, string bootImagePackageId)
        {
            try
            {
                // make our objects we'll work with
                IResultObject bootImagePackage = connection.GetInstance("SMS_BootImagePackage.packageId='" + bootImagePackageId + "'");
                if (null == bootImagePackage)
                {
                    LogLine(LogFile, "AddDriverToBootImagePackage - unable to get an instance of the boot image package", DebugEnabled);
                    return null;
                }

                // CI_ID is an integer key, so it is not quoted.
                IResultObject driver = connection.GetInstance("SMS_Driver.CI_ID=" + driverId);
                if (null == driver)
                {
                    LogLine(LogFile, "AddDriverToBootImagePackage - unable to get an instance of the driver", DebugEnabled);
                    return null;
                }


                // make a list for the referenced drivers
                List<IResultObject> refDrivers = bootImagePackage.GetArrayItems("ReferencedDrivers");
                LogLine(LogFile, "Created the referencedDrivers list", DebugEnabled);

                // make the driver we want to add
                IResultObject driverDetails = connection.CreateEmbeddedObjectInstance("SMS_Driver_Details");
                LogLine(LogFile, "Created the driverDetails list", DebugEnabled);
                driverDetails["ID"].IntegerValue = driverId;
                driverDetails["SourcePath"].StringValue = GetROStringProperty(driver, "ContentSourcePath");
                LogLine(LogFile, "driverDetails.ID         = " + driverDetails["ID"].IntegerValue, DebugEnabled);
                LogLine(LogFile, "driverDetails.SourcePath = " + driverDetails["SourcePath"].StringValue, DebugEnabled);

                // The entry is appended without checking for an existing reference, so adding the
                // same driver twice lists it twice.
                refDrivers.Add(driverDetails);
                LogLine(LogFile, "Added the driver to the referencedDrivers list. Total items: " + refDrivers.Count, DebugEnabled);

                // The full list, old entries plus the new one, is set back on the package before
                // Put.
                bootImagePackage.SetArrayItems("ReferencedDrivers", refDrivers);
                LogLine(LogFile, "Added the referencedDrivers list to the boot image package", DebugEnabled);

                // This overload saves the reference list only. It neither sets AutoCommit, runs
                // RefreshPkgSource nor re-reads the package the way the IResultObject overload
                // does.
                bootImagePackage.Put();

                // return
                return bootImagePackage;
            }
            catch (SmsQueryException smsQueryException)
            {
                LogLine(LogFile, "Exception occurred in AddDriverToBootImagePackage() : " + smsQueryException.ExtendStatusErrorCode +
                    "\n" + smsQueryException.Details + "\n" + smsQueryException.Data +
                    "\n" + smsQueryException.TargetSite + "\n" + smsQueryException.InnerException +
                    "\n" + smsQueryException.Message + "\n" + smsQueryException.StackTrace, DebugEnabled);
                LogException(LogFile, smsQueryException);
                return null;
            }
            catch (SmsException smsX)
            {
                LogLine(LogFile, "Exception occurred in AddDriverToBootImagePackage() : \n" + smsX.Details + "\n" + smsX.Data +
                    "\n" + smsX.TargetSite + "\n" + smsX.InnerException +
                    "\n" + smsX.Message + "\n" + smsX.StackTrace, DebugEnabled);
                LogException(LogFile, smsX);
                return null;
            }
        }

        /// <summary>
        /// Add the specified driver to a boot image package.
        /// </summary>
        /// <param name="connection">Open WqlConnectionManager</param>
        /// <param name="driver">The driver to add.</param>
        /// <param name="bootImagePackage">The boot image package to add the driver to.</param>
        /// <returns>The updated boot image package.  Or, null if the driver could not be added.</returns>
        public static IResultObject AddDriverToBootImagePackage(WqlConnectionManager connection, IResultObject driver, IResultObject bootImagePackage)
        {
            try
            {
                if (null == connection)
                {
                    // These ArgumentExceptions carry an empty message. Neither handler below
                    // catches them, so they propagate to the caller.
                    throw new System.ArgumentException("", "connection");
                }
                if (null == driver)
                {
                    throw new System.ArgumentException("", "driver");
                }
                if (null == bootImagePackage)
                {
                    throw new System.ArgumentException("", "bootImagePackage");
                }

                // make a list for the referenced drivers
                List<IResultObject> refDrivers = bootImagePackage.GetArrayItems("ReferencedDrivers");

                // make the driver we want to add
                IResultObject driverDetails = connection.CreateEmbeddedObjectInstance("SMS_Driver_Details");
                // If the driver has no CI_ID, this cast throws InvalidOperationException. That
                // exception is neither SmsException nor SmsQueryException, so it reaches the
                // caller instead of producing null.
                driverDetails["ID"].IntegerValue = (int)GetROIntegerProperty(driver, "CI_ID");
                driverDetails["SourcePath"].StringValue = GetROStringProperty(driver, "ContentSourcePath");

                refDrivers.Add(driverDetails);

                // update the package definition
                bootImagePackage.SetArrayItems("ReferencedDrivers", refDrivers);
                // The order is Put first, so the new reference list is saved. RefreshPkgSource
                // then acts on the saved package, and Get reloads it for the caller.
                bootImagePackage.AutoCommit = true;
                bootImagePackage.Put();
                bootImagePackage.ExecuteMethod("RefreshPkgSource", null);
                bootImagePackage.Get();

                // return
                return bootImagePackage;
            }
            catch (SmsQueryException smsQueryException)
            {
                LogLine(LogFile, "Exception occurred during AddDriverToBootImagePackage. ExtendStatusErrorCode : " + smsQueryException.ExtendStatusErrorCode, DebugEnabled);
                LogException(LogFile, smsQueryException);
                return null;
            }
            catch (SmsException smsX)
            {
                LogLine(LogFile, "Exception occurred during AddDriverToBootImagePackage. " + smsX.Message, DebugEnabled);
                LogException(LogFile, smsX);
                return null;
            }
        }
    } // end class IntegrationKitUtilities
} // end namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
